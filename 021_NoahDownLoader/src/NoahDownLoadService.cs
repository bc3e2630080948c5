/*
 * Runs the download server as a Windows service. The static constructor points log4net at a shared
 * configuration file before any logging happens. The instance constructor logs the runtime
 * environment and declares which control requests the service accepts. All real work sits in a
 * ServerHost: OnStart creates one, and OnStop and OnShutdown hand over to its StopService. Open
 * and Close run the same start and stop path without the service control manager. Pause, continue,
 * power, session and custom commands go to the ServiceBase defaults and leave the host running.
 */
using System;
using System.ServiceProcess;
using System.Configuration.Install;
using System.ComponentModel;
using log4net;
using System.Reflection;
using System.IO;

namespace NoahDownLoader
{
    public class NoahDownLoadService : System.ServiceProcess.ServiceBase
    {
        /// <summary>
        /// Set once by the static constructor, after log4net has been configured, so every logger
        /// call in this class uses that configuration.
        /// </summary>
        private static readonly ILog log;
        private ServerHost serverHost;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static NoahDownLoadService()
        {
            // For an assembly App.exe this is the common application data folder plus Noah,
            // generalSettings and App.exe.config. log4net is configured only if that file exists;
            // otherwise the logging repository stays as it was.
            FileInfo configFile = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), string.Format(@"Noah{0}generalSettings{0}{1}", Path.DirectorySeparatorChar, Path.GetFileName(Assembly.GetExecutingAssembly().Location + ".config"))));
            if (configFile.Exists)
            {
                // ConfigureAndWatch rereads the file when it changes, so logging levels can be
                // altered while the service runs.
                log4net.Config.XmlConfigurator.ConfigureAndWatch(LogManager.GetRepository(), configFile);
            }
            log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }//of static NoahDownLoadService()


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NoahDownLoadService()
        {
            InitializeComponent();
            // The check skips the reflection calls when debug output is off.
            if (log.IsDebugEnabled)
            {
                log.DebugFormat("{0} - Version:{1}, Hiergeraten.", MethodBase.GetCurrentMethod().Name, Assembly.GetExecutingAssembly().GetName().Version);
            }
            log.Info("NoahDownLoader V.3.0.0.0");
            log.InfoFormat("Path: {0} ", System.Environment.CommandLine);
            log.InfoFormat("OS: {0}  ", System.Environment.OSVersion);
            log.InfoFormat("Processor-Count: {0} ", System.Environment.ProcessorCount);
            log.InfoFormat("Current Machine: {0} ", System.Environment.MachineName);
            log.InfoFormat("User-Domain: {0} ", System.Environment.UserDomainName);
            log.InfoFormat("Current User: {0} ", System.Environment.UserName);
            log.InfoFormat("Entry Assembly: {0} ", System.Reflection.Assembly.GetEntryAssembly().FullName);
            log.InfoFormat("Executing Assembly: {0} ", System.Reflection.Assembly.GetExecutingAssembly().FullName);
            log.InfoFormat("Environment Version: {0} ", System.Environment.Version.ToString());

            this.ServiceName = "NoahDownLoaderService";
            this.EventLog.Log = "Application";

            // These flags tell the service control manager which requests it may send, and
            // ServiceBase only lets them change before the service has started.
            this.CanHandlePowerEvent = true;
            this.CanHandleSessionChangeEvent = true;
            this.CanPauseAndContinue = true;
            this.CanShutdown = true;
            this.CanStop = true;
        }//of NOahDownLoadServiece

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void Open()
        {
            // OnStart ignores its arguments, so null is passed.
            this.OnStart(null);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void Close()
        {
            this.OnStop();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnStart(string[] args)
        {
            // A second start first stops the running host, so its mutex and remoting channels are
            // free before the new ServerHost tries to take them.
            if (serverHost != default(ServerHost))
                OnStop();

            // The ServerHost constructor does the start-up itself: mutex, server creation,
            // remoting and the server thread.
            serverHost = new ServerHost();
        }//of OnStart()


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnStop()
        {
            serverHost.StopService();
        }//of OnStop()

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnPause()
        {
            base.OnPause();
        }//of OnPause()

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnContinue()
        {
            base.OnContinue();
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnShutdown()
        {
            // Machine shutdown takes the same path as a stop, so the mutex and channels are
            // released.
            OnStop();
        }//of OnShutdown

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnCustomCommand(int command)
        {
            base.OnCustomCommand(command);
        }//of OnCustomCommand

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            return base.OnPowerEvent(powerStatus);
        }//of OnPowerEvent

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnSessionChange(SessionChangeDescription changeDescription)
        {
            base.OnSessionChange(changeDescription);
        }//of OnSessionChange

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // components holds only the container made in InitializeComponent; the ServerHost is
            // not disposed here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }//of Dispose

        //-----------------------------------------------------------------------------
        // Document Status: Final
        //-----------------------------------------------------------------------------
        //
        // \brief Initialize a components needed for the ServerEngine.
        // \param none
        // \return none
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            //Set the services name
            this.ServiceName = "NoahDownLoaderService";
        }//End of InitializeComponent

        private IContainer components;

    }//End of public class NoahDownloadService
}//End of namespace NoahDownLoader
