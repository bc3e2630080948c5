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
using Noah.CCF;
using NoahClientIF;
using Noah.DataInterfaces;
using Noah.Common;
using System.Diagnostics;
using System.Windows;
using System.Web;
using Noah.CCFAccess;
using Noah.Data.Constants;
using Noah.Common.Encrypt;
using NoahDataObjects;
using NoahDownLoaderCfgDb;
using System.Management;

namespace NoahDownLoader
{
    /// <summary>
    /// Remoting object holding the update, download and local HTTP sharing state for the service;
    /// it derives from MarshalByRefObject so remote callers reach this instance rather than a copy.
    /// </summary>
    public class NoahDownloadServer : MarshalByRefObject, IRemotingDistributableObject
    {
        /// <summary>
        /// Two-second time span.
        /// </summary>
        private TimeSpan TimeOut = new TimeSpan(0, 0, 2);
        /// <summary>
        /// volatile so a change made by one thread is seen by the other threads that read it.
        /// </summary>
        private volatile bool isStarted;
        private DirectoryInfo directoryInfo;
        /// <summary>
        /// Static, so one value is shared by every instance in the process.
        /// </summary>
        public static bool MutexAquired = false;

        private bool UseAutoloop = false;
        private string DownloadDir;
        private bool UseInternetUpdate = true;
        /// <summary>
        /// Holds the most recently received version data from the update service.
        /// </summary>
        private ServiceReference2.NoahVersionData _NoahVersionData;

        Thread AutoThread;
        private ServiceReference2.NoahWebUpdateInterfaceClient NoahWebUpdate;

        private readonly List<string> _propertyInfos = new List<string>();

        private static readonly ILog log;

        //receiving info from other instances (for example: another process tried to go active)
        private ProcessIPCCom myProcessCom;

        /// <summary>
        /// Client callback passed in through the remoting calls.
        /// </summary>
        private ICallback _Callback;

        //Our Http server
        private NoahDownLoadHttpServer _HTTPServer;

        //Retry progress
        System.Timers.Timer timer;

        /// <summary>
        /// Field named as it stands; its use is not shown here.
        /// </summary>
        private int m_Member;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static NoahDownloadServer()
        {
            try
            {
                // Path of this assembly's own config file, e.g. "NoahDownLoader.exe" becomes
                // "NoahDownLoader.exe.config"; only its file name is reused for the shared copy
                // below.
                string s1 = Assembly.GetExecutingAssembly().Location + @".config";
                // The copy under CommonApplicationData\Noah\generalSettings takes precedence, so
                // one shared file can drive the service whatever folder it was installed into.
                FileInfo configFile = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), string.Format(@"Noah{0}generalSettings{0}{1}", Path.DirectorySeparatorChar, Path.GetFileName(s1))));

                // Falls back to the config beside the assembly when no shared copy exists; if
                // neither exists, logging and app settings are left unconfigured and only the
                // logger is created.
                if (!configFile.Exists)
                {
                    configFile = new FileInfo(s1);
                }

                if (configFile.Exists)
                {
                    // ConfigureAndWatch rereads the log4net settings whenever the file changes, so
                    // logging levels can be altered without restarting the service.
                    log4net.Config.XmlConfigurator.ConfigureAndWatch(LogManager.GetRepository(),configFile);
                    // Points the AppDomain at the chosen file; ConfigurationManager only honours
                    // this after its cached state is reset in the steps below.
                    AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", configFile.FullName);

                    // Stays null when the nested type is not found, which skips the reset below
                    // rather than throwing.
                    FieldInfo[] loaderFields = null;
                    // Looks up a non-public nested type of ConfigurationManager by name; the
                    // lookup yields null when no such type exists.
                    Type cmSystemType = typeof(System.Configuration.ConfigurationManager).GetNestedType("NESTED_TYPE_NAME", BindingFlags.NonPublic);
                    if(cmSystemType != null)
                    {
                        loaderFields = cmSystemType.GetFields();
                    }

                    // Private static fields that hold ConfigurationManager's initialisation state
                    // and its cached configuration system.
                    FieldInfo initState = typeof(System.Configuration.ConfigurationManager).GetField("s_initState", BindingFlags.Static | BindingFlags.NonPublic);
                    FieldInfo configSystem = typeof(System.Configuration.ConfigurationManager).GetField("s_configSystem", BindingFlags.Static | BindingFlags.NonPublic);
                
                    // The reset runs only when all three reflection lookups succeed; otherwise the
                    // previously loaded configuration stays in use.
                    if (initState != null && configSystem != null && loaderFields != null)
                    {
                        // Sets the init state to the value held in the nested type's second field
                        // and drops the cached config system, so the next read initialises again
                        // from APP_CONFIG_FILE.
                        initState.SetValue(null, loaderFields[1].GetValue(null));
                        configSystem.SetValue(null, null);
                    }
                    // Forces ConfigurationManager to initialise again now, inside the try block,
                    // so a broken file is caught here instead of at first use.
                    ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    ConfigurationManager.GetSection("appSettings");
                }

                // Created after the log4net setup so the logger picks up the configured appenders.
                log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            }
            catch (Exception exception)
            {
                // Creating an event source needs administrative rights; the service account must
                // have them the first time this path runs.
                if (!EventLog.SourceExists("NoahDownLoader"))
                {
                    EventLog.CreateEventSource("NoahDownLoader", "Application");
                }

                EventLog aLog = new EventLog();
                aLog.Source = "NoahDownLoader";
                // Written as Information, not Error, with the inner exception's full text added as
                // a second entry.
                aLog.WriteEntry(exception.Message, EventLogEntryType.Information);
                if (exception.InnerException != null)
                {
                    aLog.WriteEntry(exception.InnerException.ToString(), EventLogEntryType.Information);
                }
            }
        }
       

        /// <summary>
        /// Returns 0 whatever callback is passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CallServerMethod(ICallback Callback)
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NoahDownloadServer()
        { }

        //---------------------------------------------------------------------------
        // \brief Write Event to Eventlog.
        // \param strMyApp :  Add this parameter into Eventview.
        //        strEvent :  Event that needed to Log
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteEventToWindowsLog(string strMyApp, string strEvent)
        { }
        

        /// <summary>
        /// Always reports that the server is reachable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CanConnectToServer()
        {
            return true;
        }

        // Close Retry Timer
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void KillTimer()
        { }

        //Wekups the retry timer, each time we did not find any updates
        //After timeout, we will check for new updates
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void timer_Elapsed(object sender, ElapsedEventArgs e)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartRetryTimer()
        { }


        /// <summary>
        /// Entry point called when the host starts the server.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start()
        { }//of start


        //---------------------------------------------------------------------------
        // \brief Stop the Local Http server.. Shutdonw server
        // \param nothing
        // \return true
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool StopLocalHttpServer()
        {
            return true;
        }

        //---------------------------------------------------------------------------
        // \brief Start the Local Http server.. startup server
        // \param Http file download path
        // \return true
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool StartLocalHttpServer(String httpPath)
        {
            return true;
        }

        //---------------------------------------------------------------------------
        // \brief Reinitialize the Noah Sevrice settings.
        // \return Success of  true
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ReInitDownloadService()
        {
            return true;
        }

        //---------------------------------------------------------------------------
        // \brief Client requests that a specific build be downloaded from Noah
        // \param String buildNumber
        // \return Success of  true
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DownloadSpecifBuild(string buildNumber, string remoteUrl, string program, ICallback callback)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DownloadSpecifBuild(string buildNumber, ICallback Callback)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DownloadSpecifBuild(string buildNumber, string program, ICallback Callback)
        {
            return true;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DownloadRequest()
        {
            return true;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsWebServiceRunning()
        {
            return true;
        }

        //---------------------------------------------------------------------------
        // \param none
        // \return vergleichsWert
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CheckForNewUpdates()
        {
            return 0;
        }//of CheckForNewUpdates

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ToggleOperationMode()
        {
            return true;
        }//of ToggleOperationMode()

        /// <summary>
        /// The getter always yields a zero time span and the setter ignores its value.
        /// </summary>
        public TimeSpan PauseTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return default(TimeSpan); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { }
        }//of PauseTime

        /// <summary>
        /// The getter always yields true and the setter ignores its value.
        /// </summary>
        public bool RunService
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return true; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { }
        }//of RunService

        /// <summary>
        /// Takes the locally known modules and the modules pushed by the update service as separate
        /// inputs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<ServiceReference2.NoahModule> MergeNoahModules(List<ServiceReference2.NoahModule> noahModules, ServiceReference2.NoahModule[] noahPushedModules)
        {
            return null;
        }//of MergeNoahModules


        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<ServiceReference2.NoahModule> GetNoahModules()
        {
            return null;
        }//of GetNoahModules

        /// <summary>
        /// The local count is the return value and the remote count comes back through the ref
        /// parameter.
        /// </summary>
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
            return true;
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
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private String GetOsVersion()
        {
            return null;
        }


        /// <summary>
        /// All three results come back through ref parameters, so callers must initialise them
        /// before the call.
        /// </summary>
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
            return null;
        }


        /// <summary>
        /// Version data as received from the update service, while GetLastestNoahVersion returns a
        /// string.
        /// </summary>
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
        { }


        //<summary>
        // initialize interprocesscommuniction
        //</summary>
        //
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SettingUpInterProcesscomm()
        { }

        /// <summary>
        /// Nested helper that raises MessageRecived for each incoming message.
        /// </summary>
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
            /// <summary>
            /// readonly, so the message can only be set in the constructor.
            /// </summary>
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

        /// <summary>
        /// Returning null from InitializeLifetimeService gives a remoting object an infinite lease,
        /// so it is not collected while clients still hold a reference.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Object InitializeLifetimeService()
        {
            return null;
        }

        //domestrated the download specify, how many options was set (case1..3)
        //--------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartdownloadSpecific(string buildNumber)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartdownloadSpecific(string buildNumber, string remoteUrl, string program)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartdownloadSpecific(string buildNumber, string program)
        { }//of startDownloadSpecific(variant2) with program value

        [MethodImpl(MethodImplOptions.NoInlining)]
        private String GetModuleIdFor(string program)
        {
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
        { }//automode

        /// <summary>
        /// Second overload adds a scope string; both return true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool PutNoahVersionData(ServiceReference2.NoahVersionData noahVersionData)
        { return true; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool PutNoahVersionData(ServiceReference2.NoahVersionData noahVersionData, string scope)
        { return true; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CompareData(ServiceReference2.NoahVersionData noahVersionData)
        { return true; }

        /// <summary>
        /// Compares the installed version string with the downloaded one; returns true for any
        /// input.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean UseDownloadedVersion(String currentVersion, string downloadedVersion)
        { return true; }


        //helper method
        //---------------------------------------------------------------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoPause()
        { }//of DoPause()

        //create download directory
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateDownloadDirectory()
        { }//of CreateDownloadDirectory

        /// <summary>
        /// Converts the local ExecutionEnvironment into the type generated for the update service
        /// proxy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ServiceReference2.ExecutionEnvironment FormatExecutionEnvironment(ExecutionEnvironment environment)
        { return null; }

    }//of Server
}//of namespace NoahDownLoader
