/*
 * Does the update work behind the service: it asks a web update service for versions newer than
 * the installed one and downloads their files into a local directory. Start either runs a loop
 * thread that checks once a day just after midnight, or arms a one-shot retry timer that checks
 * every PauseTime. ToggleOperationMode switches between the two, and RunService turning false ends
 * both. Remote clients reach the object through .NET remoting, ask for specific builds and hand
 * over an ICallback that receives every download event. _NoahVersionData carries the chosen
 * version from the check or build lookup to DownloadRequest, and ReInitDownloadService rebuilds
 * the web client and download path from appSettings.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Threading;
using System.Timers;
using log4net;
using RemotingTwoWay.App.Globals;
using System.Collections.Generic;
using System.ServiceModel.Description;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using System.Web;
using NoahDataObjects;
using NoahDownLoaderCfgDb;
using System.Management;
using System.Collections;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;

namespace NoahDownLoader
{
    /// <summary>
    /// MarshalByRefObject makes remote clients call this single instance in place instead of
    /// receiving a copy.
    /// </summary>
    public class NoahDownloadServer : MarshalByRefObject, IRemotingDistributableObject
    {
        /// <summary>
        /// Default retry interval of two seconds; ServerHost replaces it with the PauseTime setting
        /// when that parses.
        /// </summary>
        private TimeSpan TimeOut = new TimeSpan(0, 0, 2);
        /// <summary>
        /// volatile because the loop thread and the timer read it while StopService clears it on
        /// another thread.
        /// </summary>
        private volatile bool isStarted;
        private DirectoryInfo directoryInfo;
        /// <summary>
        /// Written by ServerHost with the result of the named-mutex acquisition.
        /// </summary>
        public static bool MutexAquired = false;

        private bool UseAutoloop = false;
        private string DownloadDir;
        private bool UseInternetUpdate = true;
        /// <summary>
        /// Version chosen last, by CheckForNewUpdates or a build lookup; DownloadRequest downloads
        /// what it holds at the moment it starts.
        /// </summary>
        private ServiceReference2.NoahVersionData _NoahVersionData;

        Thread AutoThread;
        private ServiceReference2.NoahWebUpdateInterfaceClient NoahWebUpdate;

        private readonly List<string> _propertyInfos = new List<string>();

        private static readonly ILog log;

        //receiving info from other instances (for example: another process tried to go active)
        private ProcessIPCCom myProcessCom;

        /// <summary>
        /// Only the most recent client callback is kept; each download request or CallServerMethod
        /// replaces it.
        /// </summary>
        private ICallback _Callback;

        //Our Http server
        private NoahDownLoadHttpServer _HTTPServer;

        //Retry progress
        System.Timers.Timer timer;

        private int m_Member;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static NoahDownloadServer()
        {
            try
            {
                string s1 = Assembly.GetExecutingAssembly().Location + @".config";
                // For App.exe the shared file is Noah\generalSettings\App.exe.config under the
                // common application data folder; if it is missing, the App.exe.config beside the
                // assembly is used.
                FileInfo configFile = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), string.Format(@"Noah{0}generalSettings{0}{1}", Path.DirectorySeparatorChar, Path.GetFileName(s1))));

                if (!configFile.Exists)
                {
                    configFile = new FileInfo(s1);
                }

                if (configFile.Exists)
                {
                    log4net.Config.XmlConfigurator.ConfigureAndWatch(LogManager.GetRepository(),configFile);
                    // Points the AppDomain at the chosen file, so ConfigurationManager reads
                    // appSettings from it instead of the default configuration file.
                    AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", configFile.FullName);

                    FieldInfo[] loaderFields = null;
                    Type cmSystemType = typeof(System.Configuration.ConfigurationManager).GetNestedType("NESTED_TYPE_NAME", BindingFlags.NonPublic);
                    if(cmSystemType != null)
                    {
                        loaderFields = cmSystemType.GetFields();
                    }

                    // ConfigurationManager caches its configuration system in these private static
                    // fields; resetting the state and clearing s_configSystem makes it load again
                    // from APP_CONFIG_FILE. The reset runs only when both fields and the nested
                    // type's fields are found; otherwise whatever was loaded earlier stays.
                    FieldInfo initState = typeof(System.Configuration.ConfigurationManager).GetField("s_initState", BindingFlags.Static | BindingFlags.NonPublic);
                    FieldInfo configSystem = typeof(System.Configuration.ConfigurationManager).GetField("s_configSystem", BindingFlags.Static | BindingFlags.NonPublic);
                
                    if (initState != null && configSystem != null && loaderFields != null)
                    {
                        initState.SetValue(null, loaderFields[1].GetValue(null));
                        configSystem.SetValue(null, null);
                    }
                    // These two calls force the reload now, in the static constructor, rather than
                    // at the first AppSettings read.
                    ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    ConfigurationManager.GetSection("appSettings");
                }

                log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            }
            catch (Exception exception)
            {
                // The log field is set only at the end of the try block, so failures go to the
                // Windows event log under the NoahDownLoader source; creating that source needs
                // administrative rights.
                if (!EventLog.SourceExists("NoahDownLoader"))
                {
                    EventLog.CreateEventSource("NoahDownLoader", "Application");
                }

                EventLog aLog = new EventLog();
                aLog.Source = "NoahDownLoader";
                aLog.WriteEntry(exception.Message, EventLogEntryType.Information);
                if (exception.InnerException != null)
                {
                    aLog.WriteEntry(exception.InnerException.ToString(), EventLogEntryType.Information);
                }
            }
        }
       

        /// <summary>
        /// Keeps the client's callback for the download reports.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CallServerMethod(ICallback Callback)
        {
            _Callback = Callback;
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NoahDownloadServer()
        {
            // Convert.ToBoolean of a missing setting gives false, so the retry timer is the
            // default mode; text other than true or false throws a FormatException here.
            UseAutoloop = Convert.ToBoolean(ConfigurationManager.AppSettings["UseAutoloop"]);
            // Reads DownloadDir and the update URL and creates the web client before anything can
            // call the service.
            ReInitDownloadService();
        }

        //---------------------------------------------------------------------------
        // \brief Write Event to Eventlog.
        // \param strMyApp :  Add this parameter into Eventview.
        //        strEvent :  Event that needed to Log
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteEventToWindowsLog(string strMyApp, string strEvent)
        { }
        

        /// <summary>
        /// Asks the update service whether it is alive.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CanConnectToServer()
        {
            try
            {
                // Any exception, including a timeout or an unreachable endpoint, counts as not
                // reachable; callers then report false or zero new versions.
                return NoahWebUpdate.IsAlive();
            }
            catch (Exception ex)
            {
                log.WarnFormat("Update service not reachable: {0}", ex.Message);
                // A failed call leaves the client faulted; the next try gets a new one.
                ReInitDownloadService();
                return false;
            }
        }

        // Close Retry Timer
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void KillTimer()
        {
            if (timer != null)
            {
                // The timer is disposed rather than stopped; StartRetryTimer always makes a new
                // one.
                timer.Dispose();
                timer = null;
            }
        }

        //Wekups the retry timer, each time we did not find any updates
        //After timeout, we will check for new updates
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Exceptions are logged and swallowed so the timer chain below is rearmed even
                // after a failed check or download.
                if (CheckForNewUpdates() > 0)
                    DownloadRequest();
            }
            catch (Exception ex)
            {
                log.Error("Timed update check failed", ex);
            }
            // The timer is one-shot, so the next check is scheduled only after this one, download
            // included, has finished. The chain stops once StopService clears RunService or the
            // loop mode is turned on.
            if (RunService && !UseAutoloop)
                StartRetryTimer();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartRetryTimer()
        {
            KillTimer();
            timer = new System.Timers.Timer(PauseTime.TotalMilliseconds);
            // AutoReset false makes each timer fire once; timer_Elapsed rearms it, so checks never
            // overlap. With the default PauseTime the next check comes two seconds after the
            // previous one ended.
            timer.AutoReset = false;
            timer.Elapsed += timer_Elapsed;
            timer.Start();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start()
        {
            // Set before the loop thread or timer starts, since both stop as soon as they read
            // false.
            RunService = true;
            // Registers the IPC channel by name in the process-wide ChannelServices;
            // ServerHost.StopService unregisters it so a later host in the same process can
            // register it again.
            SettingUpInterProcesscomm();
            if (UseAutoloop)
            {
                // A background thread, so it never keeps the process alive on its own.
                AutoThread = new Thread(AutoMode);
                AutoThread.IsBackground = true;
                AutoThread.Start();
            }
            else
            {
                StartRetryTimer();
            }
        }//of start


        //---------------------------------------------------------------------------
        // \brief Stop the Local Http server.. Shutdonw server
        // \param nothing
        // \return true
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool StopLocalHttpServer()
        {
            if (_HTTPServer != null)
            {
                _HTTPServer.Stop();
                _HTTPServer = null;
            }
            return true;
        }

        //---------------------------------------------------------------------------
        // \brief Start the Local Http server.. startup server
        // \param Http file download path
        // \return true
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool StartLocalHttpServer(String httpPath)
        {
            StopLocalHttpServer();
            // LocalHttpPrefix comes from appSettings; any running server is stopped first, so at
            // most one exists.
            _HTTPServer = new NoahDownLoadHttpServer(ConfigurationManager.AppSettings["LocalHttpPrefix"], httpPath);
            return _HTTPServer.Start();
        }

        //---------------------------------------------------------------------------
        // \brief Reinitialize the Noah Sevrice settings.
        // \return Success of  true
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ReInitDownloadService()
        {
            // RefreshSection discards the cached appSettings so edits to the configuration file
            // take effect.
            ConfigurationManager.RefreshSection("appSettings");
            // Path.Combine returns the setting unchanged when it is an absolute path; a relative
            // one, such as Downloads, ends up under the service's base directory.
            DownloadDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["DownloadDir"]);
            if (NoahWebUpdate != null)
                NoahWebUpdate.Abort();
            // Uses BasicHttpBinding defaults; NoahWebUpdateUrl must hold the endpoint address.
            NoahWebUpdate = new ServiceReference2.NoahWebUpdateInterfaceClient(new BasicHttpBinding(), new EndpointAddress(ConfigurationManager.AppSettings["NoahWebUpdateUrl"]));
            CreateDownloadDirectory();
            return true;
        }

        //---------------------------------------------------------------------------
        // \brief Client requests that a specific build be downloaded from Noah
        // \param String buildNumber
        // \return Success of  true
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DownloadSpecifBuild(string buildNumber, string remoteUrl, string program, ICallback callback)
        {
            // The callback is stored before the reachability check, so it replaces the previous
            // one even when this request fails.
            _Callback = callback;
            if (!CanConnectToServer())
                return false;
            return StartdownloadSpecific(buildNumber, remoteUrl, program);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DownloadSpecifBuild(string buildNumber, ICallback Callback)
        {
            _Callback = Callback;
            if (!CanConnectToServer())
                return false;
            return StartdownloadSpecific(buildNumber);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DownloadSpecifBuild(string buildNumber, string program, ICallback Callback)
        {
            _Callback = Callback;
            if (!CanConnectToServer())
                return false;
            return StartdownloadSpecific(buildNumber, program);
        }


        /// <summary>
        /// Downloads the files of the last received version into DownloadDir\product\build.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DownloadRequest()
        {
            // Copied to a local first, so a new version chosen meanwhile by another thread cannot
            // mix files of two versions into one download.
            ServiceReference2.NoahVersionData noahVersionData = _NoahVersionData;
            if (noahVersionData == null)
                return false;
            // For DownloadDir C:\Data\Downloads, product Alpha and build 5.1.0, the files go to
            // C:\Data\Downloads\Alpha\5.1.0.
            string buildDir = Path.Combine(DownloadDir, noahVersionData.ProductName, noahVersionData.BuildNumber);
            noahBITSDownloader_HandleDownloadEvent(this, new TransferreArg(TransferreArg.TransEventTypes.Connecting, null, noahVersionData.BuildNumber));
            try
            {
                Directory.CreateDirectory(buildDir);
                using (System.Net.WebClient webClient = new System.Net.WebClient())
                {
                    foreach (string component in noahVersionData.Components)
                    {
                        // Each component is fetched from RemoteUrl plus a slash plus its name and
                        // overwrites a file of the same name. The first failure ends the loop,
                        // leaving the files saved before it in place.
                        webClient.DownloadFile(noahVersionData.RemoteUrl + "/" + component, Path.Combine(buildDir, component));
                        noahBITSDownloader_HandleDownloadEvent(this, new TransferreArg(TransferreArg.TransEventTypes.FileTransFerredOk, null, component));
                    }
                }
            }
            catch (Exception ex)
            {
                noahBITSDownloader_HandleDownloadEvent(this, new TransferreArg(TransferreArg.TransEventTypes.ErrorInDownload, ex.Message, noahVersionData.BuildNumber));
                return false;
            }
            // Clients see Connecting, one FileTransFerredOk per component and then
            // DownLoadFinsihedOk, or ErrorInDownload with the exception message at the first
            // failure.
            noahBITSDownloader_HandleDownloadEvent(this, new TransferreArg(TransferreArg.TransEventTypes.DownLoadFinsihedOk, null, noahVersionData.BuildNumber));
            return true;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsWebServiceRunning()
        {
            return CanConnectToServer();
        }

        //---------------------------------------------------------------------------
        // \param none
        // \return vergleichsWert: the number of versions after the installed one, 0 for none
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CheckForNewUpdates()
        {
            if (!CanConnectToServer())
                return 0;
            // The service is told the installed module and version and answers with the versions
            // after it.
            ServiceReference2.NoahVersionData[] noahVersions = NoahWebUpdate.GetNewVersions(FormatExecutionEnvironment(GetExecutionEnviroment()));
            log.InfoFormat("{0} new version(s) found", noahVersions.Length);
            // The last entry is kept for DownloadRequest: with three new versions the method
            // returns 3 and stores element 2. With none, the earlier choice stays.
            if (noahVersions.Length > 0)
                _NoahVersionData = noahVersions[noahVersions.Length - 1];
            return noahVersions.Length;
        }//of CheckForNewUpdates

        /// <summary>
        /// Switches between the daily loop and the retry timer; returns true when the loop is on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ToggleOperationMode()
        {
            // Leaving the loop mode does not stop the loop thread at once; AutoMode sees the flag
            // after its current pause and returns.
            UseAutoloop = !UseAutoloop;
            if (UseAutoloop)
            {
                KillTimer();
                // A loop thread still sleeping from before is reused, as it reads UseAutoloop
                // again after its pause, so no second loop starts.
                if (AutoThread == null || !AutoThread.IsAlive)
                {
                    AutoThread = new Thread(AutoMode);
                    AutoThread.IsBackground = true;
                    AutoThread.Start();
                }
            }
            else
            {
                // StartRetryTimer kills any existing timer first, so toggling back never leaves
                // two timers.
                StartRetryTimer();
            }
            return UseAutoloop;
        }//of ToggleOperationMode()

        /// <summary>
        /// Interval of the retry timer.
        /// </summary>
        public TimeSpan PauseTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return TimeOut; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { TimeOut = value; }
        }//of PauseTime

        /// <summary>
        /// False once the host stops the server; the loop and the timer end then.
        /// </summary>
        public bool RunService
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return isStarted; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { isStarted = value; }
        }//of RunService

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<ServiceReference2.NoahModule> MergeNoahModules(List<ServiceReference2.NoahModule> noahModules, ServiceReference2.NoahModule[] noahPushedModules)
        {
            return null;
        }//of MergeNoahModules


        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<ServiceReference2.NoahModule> GetNoahModules()
        {
            // Each call asks the update service; the result is not cached.
            return new List<ServiceReference2.NoahModule>(NoahWebUpdate.GetNoahModules());
        }//of GetNoahModules

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetClientCountFromApp(ref int remoteCount)
        {
            return 0;
        }

        ///adjust the timed method to perform the updates timespan
        ///The interval time is between 12:00 (midnight) and 12:01am
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TestForLastIntervalTime()
        {
            // True only from 00:00:00 up to but not including 00:01:00 local time. With DoPause
            // waking the loop at each full minute, this admits one check per day.
            return DateTime.Now.TimeOfDay < new TimeSpan(0, 1, 0);
        }//of testForLastIntervalTime

        private Thread GetCurrentTread
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetLastestNoahVersion()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetEnvironmentFromCommon(ref ExecutionEnvironment environment)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ExecutionEnvironment GetExecutionEnviroment()
        {
            // ProductName and NoahVersion are read from the configuration database, and the
            // product name is mapped to the update service's module id.
            NoahCfgDatabaseIF NoahCfgDatabase = new NoahCfgDatabaseIF();
            ExecutionEnvironment environment = new ExecutionEnvironment();
            environment.ModuleId = GetModuleIdFor(NoahCfgDatabase.GetValue("ProductName"));
            environment.NoahVersion = GetCurrentNoahVersion(NoahCfgDatabase);
            return environment;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private String GetOsVersion()
        {
            return null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetNoahClientConnectInfo(ref int noahClientConnectLocal, ref int noahClientConnectRemote, ref string pcIdents)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetPCIdentifierGuid()
        {
            return null;
        }

        //get pc screan resolution
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetScreenResolution()
        {
            return null;
        }

        //calculate pc memory amount
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetPcMemoryAmountInGb()
        {
            return 0;
        }//end of GetPcMemoryAmountInGb()

        //get PC Network interface info from each network interface
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetNetworkInfoforClient()
        {
            return null;
        }//of GetNetworkInfoforClient

        //shows infomessage about runtime enviroment
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogEnvironment(ExecutionEnvironment executionEnvironment)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetNoahLicensInfo(NoahCfgDatabaseIF NoahCfgDatabase)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetNoahLocalLicensInfo()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetRemotePCIdentifierGuid(NoahCfgDatabaseIF NoahCfgDatabase)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCurrentNoahVersion(NoahCfgDatabaseIF NoahCfgDatabase)
        {
            return NoahCfgDatabase.GetValue("NoahVersion");
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private ServiceReference2.NoahVersionData GetLastNoahVersion()
        {
            return null;
        }//of GetLastNoahVersion()


        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetEmailAccount(NoahCfgDatabaseIF NoahCfgDatabase)
        {
            return null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void noahBITSDownloader_HandleDownloadEvent(object obj, TransferreArg arg)
        {
            // Errors and other events are logged before the client is told, so a lost callback
            // loses nothing from the log.
            if (arg.EventType == TransferreArg.TransEventTypes.ErrorInDownload)
                log.ErrorFormat("Download of {0} failed: {1}", arg.jobObject, arg.Error);
            else
                log.InfoFormat("{0}: {1}", arg.EventType, arg.jobObject);
            if (_Callback != null)
            {
                try
                {
                    // The client gets the event name and either the error text or the file or
                    // build the event is about.
                    _Callback.HandleToClient(arg.EventType.ToString(), arg.Error ?? Convert.ToString(arg.jobObject));
                }
                catch (Exception ex)
                {
                    // A disconnected or failing client must not end the download, so its
                    // exceptions are only logged.
                    log.Warn("Client callback failed", ex);
                }
            }
        }


        //<summary>
        // initialize interprocesscommuniction
        //</summary>
        //
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SettingUpInterProcesscomm()
        {
            myProcessCom = new ProcessIPCCom();
            // TypeFilterLevel Full lets clients pass object references, such as their ICallback,
            // through this channel; the default Low level refuses them.
            BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
            serverProvider.TypeFilterLevel = TypeFilterLevel.Full;
            IDictionary properties = new Hashtable();
            // name is what ServerHost looks up to unregister the channel; portName is the pipe
            // name that clients put in their ipc URLs.
            properties["name"] = "NoahDownLoaderIpc";
            properties["portName"] = "NoahDownLoader";
            try
            {
                // Every local user may connect, whatever the group is called in the system's language.
                properties["authorizedGroup"] = ProcessIPCCom.GetEveryoneSIDName();
            }
            catch (DllNotFoundException)
            {
                // advapi32 exists on Windows only; elsewhere the channel has no group to check.
            }
            ChannelServices.RegisterChannel(new IpcChannel(properties, new BinaryClientFormatterSinkProvider(), serverProvider), false);
        }

        public class ServerImp
        {

            //called with mes, when a message is received
            public event EventHandler<MessageEventArgs> MessageRecived;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Start()
            { }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void RespondToMessage(string p_mes)
            { }

        }//of ServerImp

        //provides information for the ...
        public class MessageEventArgs : EventArgs
        {
            private readonly string m_mes;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public MessageEventArgs(string p_mes)
            { }

            public string Message
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return null;
                }
            }
        }//of MessageEventArgs

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Object InitializeLifetimeService()
        {
            // A null lease means remoting never collects the object while the process runs,
            // however long no client calls it.
            return null;
        }

        //domestrated the download specify, how many options was set (case1..3)
        //--------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool StartdownloadSpecific(string buildNumber)
        {
            // The product named in the configuration database decides which module's build is
            // looked up.
            return StartdownloadSpecific(buildNumber, new NoahCfgDatabaseIF().GetValue("ProductName"));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool StartdownloadSpecific(string buildNumber, string remoteUrl, string program)
        {
            // An unknown build leaves the update found before in place.
            ServiceReference2.NoahVersionData noahVersionData = NoahWebUpdate.GetBuild(GetModuleIdFor(program), buildNumber);
            if (noahVersionData == null)
            {
                log.ErrorFormat("Build {0} of {1} is unknown to the update service", buildNumber, program);
                return false;
            }
            _NoahVersionData = noahVersionData;
            // RemoteUrl on the fetched data is replaced, so the files come from the caller's
            // location instead of the one the update service gave.
            _NoahVersionData.RemoteUrl = remoteUrl;
            // The download runs on a background thread, so the remote call returns at once. True
            // means started, and the outcome reaches the client through the callback.
            new Thread(() => DownloadRequest()) { IsBackground = true }.Start();
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool StartdownloadSpecific(string buildNumber, string program)
        {
            ServiceReference2.NoahVersionData noahVersionData = NoahWebUpdate.GetBuild(GetModuleIdFor(program), buildNumber);
            if (noahVersionData == null)
            {
                log.ErrorFormat("Build {0} of {1} is unknown to the update service", buildNumber, program);
                return false;
            }
            _NoahVersionData = noahVersionData;
            new Thread(() => DownloadRequest()) { IsBackground = true }.Start();
            return true;
        }//of startDownloadSpecific(variant2) with program value

        [MethodImpl(MethodImplOptions.NoInlining)]
        private String GetModuleIdFor(string program)
        {
            foreach (ServiceReference2.NoahModule noahModule in GetNoahModules())
            {
                // Names match ordinally without regard to case and the first match wins; with no
                // match the result is null.
                if (string.Equals(noahModule.Name, program, StringComparison.OrdinalIgnoreCase))
                    return noahModule.ModuleId;
            }
            return null;
        }//of GetModuleIdFor

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetNumberOfConnectedClientsInAppConfig(bool reset)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCheckTimeStampInAppConfig()
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AutoMode()
        {
            // Both flags are read on each pass, so either StopService or ToggleOperationMode ends
            // the loop, at the latest one pause later.
            while (RunService && UseAutoloop)
            {
                try
                {
                    // The update service is asked only inside the one-minute window; all other
                    // passes just sleep.
                    if (TestForLastIntervalTime() && CheckForNewUpdates() > 0)
                        DownloadRequest();
                }
                catch (Exception ex)
                {
                    log.Error("Daily update check failed", ex);
                }
                DoPause();
            }
        }//automode

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool PutNoahVersionData(ServiceReference2.NoahVersionData noahVersionData)
        { return true; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool PutNoahVersionData(ServiceReference2.NoahVersionData noahVersionData, string scope)
        { return true; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CompareData(ServiceReference2.NoahVersionData noahVersionData)
        { return true; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean UseDownloadedVersion(String currentVersion, string downloadedVersion)
        { return true; }


        //helper method
        //---------------------------------------------------------------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoPause()
        {
            // Sleeps to the next full minute, so the loop meets the one-minute interval once.
            Thread.Sleep(TimeSpan.FromMinutes(1) - TimeSpan.FromTicks(DateTime.Now.TimeOfDay.Ticks % TimeSpan.TicksPerMinute));
        }//of DoPause()

        //create download directory
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateDownloadDirectory()
        {
            // Create also makes missing parent directories and does nothing when the directory
            // exists, so repeated reinitialisation keeps earlier downloads.
            directoryInfo = new DirectoryInfo(DownloadDir);
            directoryInfo.Create();
        }//of CreateDownloadDirectory

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ServiceReference2.ExecutionEnvironment FormatExecutionEnvironment(ExecutionEnvironment environment)
        {
            // Copies the locally built environment into the service contract's own type, field by
            // field, since GetNewVersions takes only that type.
            ServiceReference2.ExecutionEnvironment executionEnvironment = new ServiceReference2.ExecutionEnvironment();
            executionEnvironment.ModuleId = environment.ModuleId;
            executionEnvironment.NoahVersion = environment.NoahVersion;
            return executionEnvironment;
        }

    }//of Server
}//of namespace NoahDownLoader
