/*
 * Holds one attached device's identity, serial number, two firmware version strings and the
 * status, progress and error text shown for it; ToString lays these out as one display row.
 */
using Nibelung.CPD;
using System;
using System.Windows.Forms;

namespace Noahlink_Wireless_Firmware_Upgrader
{
    class NLD
    {
        public IDeviceInfo DeviceInfo;
        public UInt64 Serial;
        public string FMversion;
        public string NrfVersion;
        public ElectronicLabelCollection ElecLabel;
        public string Status = "";
        public string Progress = "";
        public string ErrorMsg = "";
        public NLD()
        {
            Status = NoahLinkWirelessUpgraderMainForm.GetText("Status5");
        }
        public override string ToString()
        {
            return string.Format("{0}          {1} / {2}              {3} {4}", Serial, FMversion, NrfVersion, Status, Progress);
        }
        public CheckState CheckVersion(string LatestFileVersion)
        {
            if (log.IsDebugEnabled)
            {
                log.DebugFormat("NLD.CheckVersion: {0}", ToString());
            }

            // Both versions must equal the file version: then the device is marked Upgraded and
            // returned Indeterminate, and if either differs it is returned Checked.
            if ((LatestFileVersion == FMversion) && (LatestFileVersion == NrfVersion))
            {
                Status = "Upgraded";
                return CheckState.Indeterminate;
            }
            return CheckState.Checked;
        }
    }
}
