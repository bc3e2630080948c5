/*
 * Finds the connected devices, marks those that need the bundled current firmware, and upgrades
 * the marked ones. In silent mode the constructor does the upgrades itself; otherwise the Upgrade
 * button hands them to a BackgroundWorker. FindDevices sets latestVersion, and every later check
 * compares against it, so FindDevices must run before any upgrade. UpgradeDevice serves both paths
 * and reports through a callback: the silent path only updates the device's progress text, while
 * the worker also calls ReportProgress so the UI thread can redraw the row. The buttons stay
 * disabled from the start of a worker run until it completes.
 */
using Nibelung.CPD;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Noahlink_Wireless_Firmware_Upgrader
{
    public partial class NoahLinkWirelessUpgraderMainForm : Form
    {
        /// <summary>
        /// Static so that GetText works without a form instance; ResourceManager.GetString returns
        /// null for a key it does not find.
        /// </summary>
        private static ComponentResourceManager resources = new ComponentResourceManager(typeof(NoahLinkWirelessUpgraderMainForm));
        /// <summary>
        /// FindDevices fills this list and clbDevices in the same order with the same objects, so a
        /// change made to a device shows in both.
        /// </summary>
        private List<NLD> devices = new List<NLD>();
        /// <summary>
        /// Version of the current firmware file, formatted with ToString(2); null until FindDevices
        /// has run.
        /// </summary>
        private string latestVersion;

        /// <summary>
        /// Lists the connected devices. In silent mode the form is never shown: every device that
        /// needs it is upgraded here, and exitcode is 1 when one of those upgrades failed.
        /// </summary>
        public NoahLinkWirelessUpgraderMainForm(out int exitcode)
        {
            // Must come first because FindDevices fills clbDevices and sets btnUpgrade and
            // lblMessage.
            InitializeComponent();
            exitcode = 0;
            FindDevices();
            // In silent mode the upgrades run one after another on this thread, and the worker is
            // not used.
            if (Program.silent)
            {
                foreach (NLD nld in devices)
                {
                    // The && short-circuits, so only devices marked Checked are upgraded; the
                    // callback only stores the progress text because nothing is on screen.
                    if (nld.CheckVersion(latestVersion) == CheckState.Checked
                        && !UpgradeDevice(nld, (percentage, statusCode) => nld.Progress = percentage + "%"))
                    {
                        // Once set, exitcode stays 1, so a single failure decides the result; the
                        // devices after a failure are still tried.
                        exitcode = 1;
                    }
                }
            }
        }

        public static string GetText(string key)
        {
            return resources.GetString(key);
        }

        /// <summary>
        /// Reads the version of the current firmware file and lists the devices; those that do not
        /// have it yet are checked.
        /// </summary>
        private void FindDevices()
        {
            // Runs before the lists are cleared, so if this call throws, the previous device list
            // stays as it was.
            latestVersion = FirmwareHelpers.VerifyGetUpdateVersion(Program.location + Program.currentFWfileName).ToString(2);
            devices.Clear();
            clbDevices.Items.Clear();
            foreach (IEnumeratedDevice device in new DeviceEnumerator().EnumerateAllDevices(false))
            {
                NLD nld = new NLD();
                nld.DeviceInfo = device.DeviceInfo;
                nld.Serial = device.DeviceInfo.SerialNumber;
                nld.FMversion = device.DeviceInfo.FirmwareVersion;
                nld.NrfVersion = device.DeviceInfo.NrfFirmwareVersion;
                devices.Add(nld);
                // Each row's initial check mark is CheckVersion's own result for that device.
                clbDevices.Items.Add(nld, nld.CheckVersion(latestVersion));
            }
            if (log.IsDebugEnabled)
            {
                log.DebugFormat("NoahLinkWirelessUpgraderMainForm.FindDevices: {0} devices, firmware {1}", devices.Count, latestVersion);
            }
            // Upgrade is offered only when some device is Checked; for example, two devices that
            // are both Indeterminate leave the button disabled and show Msg2.
            btnUpgrade.Enabled = devices.Exists(d => d.CheckVersion(latestVersion) == CheckState.Checked);
            if (devices.Count == 0)
            {
                // Msg1 means no devices were found, Msg9 means some need upgrading, and Msg2 means
                // all are current.
                lblMessage.Text = GetText("Msg1");
            }
            else
            {
                lblMessage.Text = btnUpgrade.Enabled ? GetText("Msg9") : GetText("Msg2");
            }
        }

        /// <summary>
        /// A device older than the previous firmware gets that one first, then the current one.
        /// True when the firmware and Nrf versions of the device are the current ones afterwards.
        /// </summary>
        private bool UpgradeDevice(NLD nld, UpdateProgressCallback progress)
        {
            try
            {
                // Holds the status code of the latest progress report, or 0 if none has come; the
                // wrapper records it before passing the report on.
                int status = 0;
                UpdateProgressCallback callback = (percentage, statusCode) =>
                {
                    status = statusCode;
                    progress(percentage, statusCode);
                };
                string previous = Program.location + Program.previousFWfileName;
                // A device below the previous file's version gets two DoUpdate calls; a device at
                // or above it gets only the current file.
                if (nld.DeviceInfo.FirmwareVersionNumber < FirmwareHelpers.VerifyGetUpdateVersion(previous))
                {
                    nld.DeviceInfo.Firmware.DoUpdate(previous, callback);
                }
                // A negative status from the first update skips the second one; when no first
                // update ran, status is still 0 and the current file is tried.
                if (status >= 0)
                {
                    nld.DeviceInfo.Firmware.DoUpdate(Program.location + Program.currentFWfileName, callback);
                }
                // The versions are taken again from DeviceInfo, so both the row text and the check
                // below use the values read after the updates.
                nld.FMversion = nld.DeviceInfo.FirmwareVersion;
                nld.NrfVersion = nld.DeviceInfo.NrfFirmwareVersion;
                // Success is judged by the versions, not by status: a run that reported a negative
                // code but left the device at the current versions returns true.
                if (nld.CheckVersion(latestVersion) == CheckState.Indeterminate)
                {
                    return true;
                }
                log.ErrorFormat("NoahLinkWirelessUpgraderMainForm.UpgradeDevice: {0} not upgraded, status {1}", nld, status);
            }
            catch (Exception e)
            {
                // Covers exceptions from either update and from the version reads; the message is
                // kept on the device, and the failure status below is set as well.
                log.Error("NoahLinkWirelessUpgraderMainForm.UpgradeDevice: ", e);
                nld.ErrorMsg = e.Message;
            }
            nld.Status = GetText("Status2");
            return false;
        }

        protected override void WndProc(ref Message m)
        {
            // Posted by a second instance: come to the front.
            if (m.Msg == NativeMethods.WM_SHOWME123)
            {
                if (WindowState == FormWindowState.Minimized)
                {
                    WindowState = FormWindowState.Normal;
                }
                // Turning TopMost on and then back to its old value raises the window above others
                // without leaving it topmost.
                bool top = TopMost;
                TopMost = true;
                TopMost = top;
            }
            base.WndProc(ref m);
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            FindDevices();
        }

        private void btnUpgrade_Click(object sender, EventArgs e)
        {
            List<NLD> selected = new List<NLD>();
            // The check marks come from the list rather than from CheckVersion, so the user's own
            // ticks decide which devices are upgraded.
            for (int i = 0; i < clbDevices.Items.Count; i++)
            {
                if (clbDevices.GetItemCheckState(i) == CheckState.Checked)
                {
                    selected.Add((NLD)clbDevices.Items[i]);
                }
            }
            if (selected.Count == 0)
            {
                lblMessage.Text = GetText("Msg10");
                return;
            }
            // RunWorkerCompleted re-enables Search and Close, so the form cannot be closed or
            // searched again while the worker runs.
            btnUpgrade.Enabled = btnSearch.Enabled = btnClose.Enabled = false;
            lblMessage.Text = GetText("Msg3");
            backgroundWorker.RunWorkerAsync(selected);
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread: it touches no control, only device fields and
            // ReportProgress, which is delivered on the UI thread.
            int failed = 0;
            foreach (NLD nld in (List<NLD>)e.Argument)
            {
                // UpgradeDevice replaces this status only on failure.
                nld.Status = GetText("Status1");
                if (!UpgradeDevice(nld, (percentage, statusCode) =>
                    {
                        nld.Progress = percentage + "%";
                        backgroundWorker.ReportProgress(percentage, nld);
                    }))
                {
                    failed++;
                }
                // A last report of 100 per device fills the bar and redraws the row with its final
                // status, even when the device sent no progress.
                backgroundWorker.ReportProgress(100, nld);
            }
            // The failure count is passed to RunWorkerCompleted as e.Result.
            e.Result = failed;
        }

        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The percentage goes straight into the bar, and a value outside the bar's Minimum to
            // Maximum range makes this setter throw.
            progressBar.Value = e.ProgressPercentage;
            // The row is found by the device object itself, which is the same object as the list
            // item.
            int i = clbDevices.Items.IndexOf(e.UserState);
            // The check state is read before the item is replaced and set back right after it.
            CheckState state = clbDevices.GetItemCheckState(i);
            // Set again so the list shows the new text of the row.
            clbDevices.Items[i] = e.UserState;
            clbDevices.SetItemCheckState(i, state);
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            for (int i = 0; i < clbDevices.Items.Count; i++)
            {
                NLD nld = (NLD)clbDevices.Items[i];
                // The check marks are recomputed from the devices' new versions, so each row again
                // shows whether its device still needs the current firmware.
                clbDevices.SetItemCheckState(i, nld.CheckVersion(latestVersion));
            }
            btnSearch.Enabled = btnClose.Enabled = true;
            // The devices and the list items are the same objects, so this agrees with the rows
            // just set.
            btnUpgrade.Enabled = devices.Exists(d => d.CheckVersion(latestVersion) == CheckState.Checked);
            // Msg4 is shown when no device failed and Msg8 otherwise; the same text also appears
            // in a message box.
            lblMessage.Text = (int)e.Result == 0 ? GetText("Msg4") : GetText("Msg8");
            MessageBox.Show(lblMessage.Text, GetText("ProgramName"));
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
