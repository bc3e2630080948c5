/*
 * Hosts the client engine as a Windows service: starting creates and starts a ClientApp, stopping
 * stops it, and power and session events are passed on to the shared Global.g_Root object. OnStart
 * reports a start-pending status, loads the log4net configuration and runs OnStart2, whose failure
 * throws and so ends the start. A suspend puts g_Root into standby and sets the Sleep flag. Only a
 * later resume that finds the flag set brings g_Root back, under both SleepLock and the Lock.dl
 * write lock.
 */
namespace Privevex.Noah.ClientService
{
    using Privevex.Noah.ClientCore;
    using Privevex.Noah.ClientIF;
    using log4net;
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.ServiceProcess;
    using System.Threading;

    public class NCService : ServiceBase
    {
        public const string ClientServiceName = "NoahClient";
        private ClientApp nc;
        /// <summary>
        /// Filled by ClientApp.Start in OnStart2 and passed when the resume write lock is released.
        /// </summary>
        private int InstanceID;
        /// <summary>
        /// Set on suspend and cleared by the first resume, so duplicate resume notifications are
        /// handled once.
        /// </summary>
        private bool Sleep;
        private object SleepLock;

        public NCService()
        {
            this.SleepLock = new object();
            InitializeComponent();
            this.ServiceName = ClientServiceName;
            // Needed so the service manager delivers OnPowerEvent and OnSessionChange.
            this.CanHandlePowerEvent = true;
            this.CanHandleSessionChangeEvent = true;
        }

        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            try
            {
                log4net.l.log.DebugFormat("OnPowerEvent{0}, Sleep={1}", powerStatus.ToString(), Sleep);

                // SleepLock keeps a suspend and a resume from running at once, so Sleep and the
                // standby and resume calls stay in order.
                lock (SleepLock)
                {
                    if (powerStatus == PowerBroadcastStatus.Suspend)
                    {
                        // The ping timer is stopped before Standby so no ping starts while g_Root
                        // goes into standby; each call checks g_Root because it may not exist yet.
                        if (Global.g_Root != null) Global.g_Root.PingTimerEnable(false);

                        if (Global.g_Root != null) Global.g_Root.Standby();
                        Sleep = true;
                    }

                    if (powerStatus == PowerBroadcastStatus.ResumeSuspend || powerStatus == PowerBroadcastStatus.ResumeAutomatic)
                    {
                        // Example: a suspend, then ResumeAutomatic, then ResumeSuspend. The first
                        // resume finds Sleep true, clears it and resumes; the second finds it
                        // false and does nothing, as does a resume with no suspend seen.
                        if (Sleep)
                        {
                            Sleep = false;

                            int lockId;
                            string s = "OnPowerEvent";
                            Lock.dl.EnterWriteLock(0, s, out lockId, -1, null);
                            try
                            {
                                // Resume runs before the ping timer is re-enabled, the reverse of
                                // the suspend order.
                                if (Global.g_Root != null) Global.g_Root.Resume(true);

                                if (Global.g_Root != null) Global.g_Root.PingTimerEnable(true);
                            }
                            catch (Exception e)
                            {
                                log4net.l.log.ErrorFormat("{0}", e);
                            }
                            finally
                            {
                                // Runs even when Resume throws, so the write lock is not left
                                // held.
                                Lock.dl.ExitWriteLock(InstanceID, s, lockId);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only logged so the base result is still returned to the service
                // manager.
                log4net.l.log.ErrorFormat("{0}", e);
            }
            return base.OnPowerEvent(powerStatus);
        }

        protected override void OnSessionChange(SessionChangeDescription ChangeDescription)
        {
            try
            {
                if (log4net.l.log.IsDebugEnabled) log4net.l.log.DebugFormat("SessionChangeReason={0}", ChangeDescription.Reason);

                // Only a logoff clears the patient and user; other session changes are just
                // logged.
                if (ChangeDescription.Reason == SessionChangeReason.SessionLogoff)
                {
                    if (Global.g_Root != null) Global.g_Root.ResetPatientAndUser();
                }
            }
            catch (Exception e)
            {
                log4net.l.log.ErrorFormat("{0}", e);
            }
        }

        protected override void OnStart(string[] args)
        {
            // The handle is zero when Program runs the service in a console, so status goes to the
            // service manager only when it hosts the service; the wait hint 0x3a980 is 240,000 ms.
            if (this.ServiceHandle != IntPtr.Zero) this.SetServiceStatus(this.ServiceHandle, State.SERVICE_START_PENDING, 0, 0x3a980, 1);

            Program.LoadConfigFile();
            this.OnStart2(args);

            if (this.ServiceHandle != IntPtr.Zero)
                this.SetServiceStatus(this.ServiceHandle, State.SERVICE_RUNNING, 0, 0, 1);

            return;
        }
        private void OnStart2(string[] args)
        {
            bool fError;
            try
            {
                INoahClient ncIF = null;
                nc = new Privevex.Noah.ClientCore.ClientApp();
                // Start returns true on success and gives back the instance id.
                fError = nc.Start(args, out ncIF, out InstanceID);
            }
            catch (Exception e)
            {
                Program.LogError("NCService - Start() failed.", e);
                // Rethrown so the start fails; in console mode RunAsConsoleProgram catches it and
                // returns 1.
                throw;
            }

            // A false result becomes an exception so it fails the start the same way a thrown one
            // does.
            if (false == fError)
            {
                string msg = "NCService - Start() failed.";
                Program.LogError(msg);
                throw new Exception(msg);
            }
            else
            {
                Program.LogInfo(String.Format("NCService-Start-Thread.ManagedThreadId={0}",
                    Thread.CurrentThread.ManagedThreadId));
            }
        }

        protected override void OnStop()
        {
            try
            {
                // A failing Stop is logged and not rethrown, so the stop still completes.
                nc.Stop();
            }
            catch (Exception e)
            {
                Program.LogError("NCService - OnStop() Config={0}", e);
            }

            Program.LogInfo(String.Format("NCService-Stop-Thread.ManagedThreadId={0}",
                Thread.CurrentThread.ManagedThreadId));
            return;
        }
        /// <summary>
        /// Builds a SERVICE_STATUS with zero exit codes and passes it to the native call; returns
        /// false only when an exception is caught.
        /// </summary>
        private bool SetServiceStatus(IntPtr handle, State state, ServiceControllerStatus scc, int waitHint, int checkPoint)
        {
            try
            {
                SERVICE_STATUS serviceStatus = new SERVICE_STATUS();
                serviceStatus.currentState = (int)state;
                serviceStatus.serviceType = 16;
                serviceStatus.controlsAccepted = (int)scc;
                serviceStatus.win32ExitCode = 0;
                serviceStatus.serviceSpecificExitCode = 0;
                serviceStatus.checkPoint = checkPoint;
                serviceStatus.waitHint = waitHint;
                SetServiceStatus(handle, ref serviceStatus);
                return true;
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Couldn't set service status." + exception.Message);
            }
            return false;
        }

        [DllImport("advapi32.dll", EntryPoint = "SetServiceStatus")]
        private static extern bool SetServiceStatus(IntPtr hServiceStatus, ref SERVICE_STATUS lpServiceStatus);
        #region 元件設計工具產生的程式碼

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Field order matches the native SERVICE_STATUS structure, which the marshaller copies by
        /// position.
        /// </summary>
        private struct SERVICE_STATUS
        {
            public int serviceType;
            public int currentState;
            public int controlsAccepted;
            public int win32ExitCode;
            public int serviceSpecificExitCode;
            public int checkPoint;
            public int waitHint;
        }
        public enum State
        {
            SERVICE_STOPPED = 1,
            SERVICE_START_PENDING = 2,
            SERVICE_STOP_PENDING = 3,
            SERVICE_RUNNING = 4,
            SERVICE_CONTINUE_PENDING = 5,
            SERVICE_PAUSE_PENDING = 6,
            SERVICE_PAUSED = 7,
        }

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置 Managed 資源則為 true，否則就等於 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// 此為設計階段所需的方法。請勿使用程式碼編輯器修改
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    } 
}
