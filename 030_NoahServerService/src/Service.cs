using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;
using System.IO;
using System.Configuration;
using System.Threading;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;
using CoreUtil;
using PRIVEVEX.Noah.CommonUtil;
using log4net;
using log4net.Config;
using NoahServerLib;
using Microsoft.Win32;
using System.Diagnostics.Eventing;

namespace NoahServerService
{
    /// <summary>
    /// The service entry class; Main picks console mode or service mode, and OnStart loads the
    /// configuration, cleans old logs and creates the host.
    /// </summary>
    public class Service : ServiceBase
    {
        private Container components;
        private static ServerHost serverHost = null;

        public enum State
        {
            SERVICE_STOPPED = 0x00000001,
            SERVICE_START_PENDING = 0x00000002,
            SERVICE_STOP_PENDING = 0x00000003,
            SERVICE_RUNNING = 0x00000004,
            SERVICE_CONTINUE_PENDING = 0x00000005,
            SERVICE_PAUSE_PENDING = 0x00000006,
            SERVICE_PAUSED = 0x00000007,
        }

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

        [DllImport( "advapi32.dll", EntryPoint = "SetServiceStatus" )]
        private static extern bool SetServiceStatus( System.IntPtr handle, ref SERVICE_STATUS serviceStatus );

        /// <summary>
        /// Default constructor for the server service
        /// </summary>
        public Service()
        {
            InitializeComponent();

            // Without these flags the service manager would never call OnPowerEvent or
            // OnSessionChange.
            CanHandlePowerEvent = true;
            CanHandleSessionChangeEvent = true;
        }

        /// <summary>
        /// Loads the proper app config file:
        /// It first checks in CommonApplicationData folder, e.g.,  C:\ProgramData\PRIVEVEX\Noah\NoahServerService.exe.config
        /// If there is no file in that folder, it goes with the default that sits next to the exe.
        /// </summary>
        internal static void LoadConfigFile()
        {
            try
            {
                // When a process is started from Service Control Manager (SCM), Process.GetCurrentProcess().MainModule.FileName 
                // would return an incorrect file name because SCM passes a wrong .exe file name (see MSDN/SERVICE_TABLE_ENTRY).
                // Ok, so then try the executing assembly and see what it has
                // NOTE: This returns the path to the executable exe
                string configFile = Assembly.GetExecutingAssembly().Location + Installation.WinServiceConfigExt;

                // The same file name in the shared data folder, CommonApplicationData\CompanyName\ProductName.
                string exeConfig = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ), Installation.CompanyName, Installation.ProductName, Path.GetFileName( configFile ) );

                // check for an installation of ApplicationData first, the actual more used location
                var exeConfigFileInfo = new FileInfo( exeConfig );
                // A file in the shared data folder takes precedence over the one next to the
                // executable.
                if( !exeConfigFileInfo.Exists )
                {
                    // If no file there, go with the default
                    exeConfigFileInfo = new FileInfo( configFile );
                }

                // Now re-configure Log4Net if there is a config file
                if( exeConfigFileInfo.Exists )
                {
                    // log4net
                    XmlConfigurator.ConfigureAndWatch( LogManager.GetRepository(), exeConfigFileInfo );

                    // Records the full path of the chosen file in the application domain under the
                    // Installation.LogFileLocProp name.
                    AppDomain.CurrentDomain.SetData( Installation.LogFileLocProp, exeConfigFileInfo.FullName );

                    // Change the cache so it will re-look in the new location when the assembly CommonUtil loads and makes a call to ConfigurationManager
                    FieldInfo[] fieldInfo = null;

                    // Properties of interest
                    Type type = typeof( ConfigurationManager ).GetNestedType( "ClientConfigPaths", BindingFlags.NonPublic );
                    if( type != null )
                        fieldInfo = type.GetFields();

                    FieldInfo s_current = typeof( ConfigurationManager ).GetField( "s_current", BindingFlags.NonPublic | BindingFlags.Static );
                    FieldInfo s_initState = typeof( ConfigurationManager ).GetField( "s_initState", BindingFlags.NonPublic | BindingFlags.Static );

                    if( null != s_current && null != s_initState && null != fieldInfo )
                    {
                        // Takes the second public field of the nested type by position, so this
                        // depends on how the fields are ordered in the framework assembly.
                        s_current.SetValue( null, fieldInfo[1].GetValue( null ) );
                        // Clearing the init state makes ConfigurationManager initialize again on
                        // the next call, so the two reads below run against the chosen file.
                        s_initState.SetValue( null, null );
                    }

                    // Now read the file
                    ConfigurationManager.OpenExeConfiguration( ConfigurationUserLevel.None );

                    // Read in config file
                    ConfigurationManager.GetSection( "applicationSettings" );
                }
            }
            catch( Exception e )
            {
                // Any failure here is only traced; the service goes on starting with whatever
                // configuration was already loaded.
                Trace.WriteLine( e );
            }
        }

        /// <summary>
        /// Handler for any unhandled exceptions thrown by the service.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        private static void UnhandledExceptionHandler( object sender, UnhandledExceptionEventArgs args )
        {
            // The cast throws if a non-Exception object was thrown.
            var exException = (Exception)args.ExceptionObject;

            NoahLogger.log.Fatal( "Service():UnhandledExceptionHandle(): " + exException.ToString() );
        }

        /// <summary>
        /// Gets the version number from the server's file version
        /// </summary>
        /// <param name="fileName">File name to look for version in.</param>
        /// <param name="searchText">Text we are searching for.</param>
        /// <returns>True = less than 4.8, False = 4.8 or greater.</returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        private static bool GetVersion( string fileName, string searchText )
        {
            // Returns true as soon as one line carries a version below "4.8"; lines that only
            // match later in the file are never read.
            string line;
            string version = "";
            try
            {
                using( var file = new System.IO.StreamReader( fileName ) )
                {
                    while( ( line = file.ReadLine() ) != null )
                    {
                        if( line.Contains( searchText ) )
                        {
                            int pos = line.IndexOf( searchText );
                            // Takes exactly three characters after the marker, e.g. "4.7" from
                            // "Version=4.7.2"; a line ending sooner makes Substring throw, and the
                            // exception is logged and rethrown.
                            version = line.Substring( pos + searchText.Length, 3 );
                            // This is an ordinal string comparison, not a numeric one, so "10."
                            // sorts before "4.8" and counts as older.
                            if( string.Compare( version, "4.8" ) < 0 )
                                return true;
                        }
                    }
                }
            }
            catch( Exception ex )
            {
                NoahLogger.log.ErrorFormat( "GetVersion(): Exception caught: {0}", ex );
                throw;
            }
            return false;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        private static bool VersionLT48()
        {
            // GetFiles throws if this folder does not exist; CleanLogFiles catches that and leaves
            // Pre48LogsRemoved unset.
            string directoryPath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ), Installation.CompanyName, Installation.ProductName, Installation.MsiServerReleaseSubFolder );

            // Each pair holds a version marker and the log file name pattern it is searched in.
            Tuple<string, string>[] versionTests = new Tuple<string, string>[] {
                Tuple.Create( "[NoahServerLib] Version=", "typesreftoheader.log" ),
                Tuple.Create( "[CoreBundle] Version=", "GetUserContextIn.log" ),
                Tuple.Create( "[CommonUtil] Version=", "GetUserContextOut.log" )
            };

            var di = new DirectoryInfo( directoryPath );

            foreach( var versionTest in versionTests )
            {
                foreach( var file in di.GetFiles( versionTest.Item2 ) )
                {
                    if( GetVersion( file.FullName, versionTest.Item1 ) )
                        return true;
                }
            }
            return false;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        private static void CleanLogFiles()
        {
            try
            {
                // The flag is set only when the whole check finishes without an exception, so a
                // failed attempt is tried again on the next start.
                if( !ServerSettings.Instance.Pre48LogsRemoved )
                {
                    // Only clean the old logs one time
                    if( VersionLT48() )
                    {
                        Util.CleanLogDir( "wspp-" );
                        if( NoahLogger.log.IsDebugEnabled )
                            NoahLogger.log.DebugFormat( "CleanLogFiles(): Pre Noah 4.8 logs removed." );
                    }
                    // Make sure this doesn't get called again
                    ServerSettings.Instance.Pre48LogsRemoved = true;
                }
            }
            catch( Exception ex )
            {
                NoahLogger.log.ErrorFormat( "CleanLogFiles(): Exception caught: {0}", ex );
            }
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        private static void Main( string[] args )
        {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler( UnhandledExceptionHandler );

            // Any command-line argument runs the host in the console instead of under the service
            // manager.
            if( args.Length != 0 )
            {
                Console.WriteLine( "Starting as console server app.");

                try
                {
                    // Load the settings and start the host app service
                    LoadConfigFile();

                    // IntPtr.Zero stands in for the service handle when running in the console.
                    serverHost = new ServerHost( IntPtr.Zero );
                }
                catch( Exception e )
                {
                    Console.WriteLine( e );
                }
                // Keep service alive until Return key is pressed
                Console.ReadLine();

                // Release held resources.
                if( serverHost != null)
                    serverHost.Dispose();
            }
            else
            {
                ServiceBase[] ServicesToRun = new ServiceBase[]{ new Service() };

                ServiceBase.Run( ServicesToRun );
            }
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = ServerPrefs.ServerServiceName;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        private static void StopService()
        {
            // if there is no serverHost then the service was stopped for some reason
            // either the Mutex could not be acquired or the certificate was not installed.
            // so then manually stop the service since we were not able to start everything
            // in OnStart()
            Thread stopThread = new Thread( StopThread );
            stopThread.Start();
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        private static void StopThread()
        {
            try
            {
                ServiceController svcController = new ServiceController( ServerPrefs.ServerServiceName );
                svcController.Stop();
            }
            catch( Exception e )
            {
                EventLogger.NoahServerEventLog.WriteEntry( "StopThread(): " + e );
            }
        }
        /// <summary>
        /// Entry point for Noah server service
        /// </summary>
        /// <param name="args">Input parameters from windows service system</param>
        [MethodImpl( MethodImplOptions.NoInlining )]
        protected override void OnStart( string[] args )
        {
            try
            {
                if( ServiceHandle != IntPtr.Zero )
                {
                    // Asks the service manager for up to 240000 ms, 4 minutes, for the steps below
                    // before it treats the start as hung.
                    SetServiceStatus( ServiceHandle, Service.State.SERVICE_START_PENDING, 0, 240000, 1 );
                }

                // Load the settings and start the host app service
                LoadConfigFile();

                CleanLogFiles();

                // LoadConfigFile must run before this line so that the host reads settings from
                // the chosen file.
                serverHost = new ServerHost( ServiceHandle );

                if( ServiceHandle != IntPtr.Zero )
                {
                    SetServiceStatus( ServiceHandle, Service.State.SERVICE_RUNNING, 0, 0, 1 );
                }
            }
            catch( Exception e )
            {
                // MutexAquired is only set by ServerHost, so a failure earlier in startup also
                // reports the already-running message.
                if( !ServerHost.MutexAquired )
                {
                    EventLogger.NoahServerEventLog.WriteEntry( "Service::OnStart(): Error Noah Winsock Server seems to already be running.\r\nDo you have two versions of Noah winsock server running?", EventLogEntryType.Error );
                }
                else
                {
                    string exceptionMessage = "";
                    if( e.InnerException != null )
                        exceptionMessage = e.InnerException.ToString();
                    EventLogger.NoahServerEventLog.WriteEntry( e.ToString() + "\r\nMaybe the keys and certs are not installed?" + exceptionMessage, EventLogEntryType.Error );
                }

                // Calling Stop from inside OnStart would block, so the stop request is sent from
                // another thread.
                StopService();

                OnStop();
            }
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        protected override void OnStop()
        {
            if( NoahLogger.log.IsDebugEnabled )
                NoahLogger.log.DebugFormat( "Service.OnStop(): BEG" );

            if( serverHost != null )
            {
                serverHost.Dispose();
            }

            if( NoahLogger.log.IsDebugEnabled )
                NoahLogger.log.DebugFormat( "Service.OnStop(): END" );

            // Cleared after Dispose so that a second stop does not dispose the host again.
            serverHost = null;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        protected override bool OnPowerEvent( PowerBroadcastStatus powerStatus )
        {
            try
            {
                NoahLogger.log.DebugFormat( "Service::OnPowerEvent({0})", powerStatus.ToString() );
            }
            catch( Exception ex )
            {
                NoahLogger.log.ErrorFormat( "OnPowerEvent(): Exception caught: {0}", ex );
            }

            // The base result is returned unchanged; the override only adds logging.
            return base.OnPowerEvent( powerStatus );
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        protected override void OnSessionChange( SessionChangeDescription ChangeDescription )
        {
            try
            {
                if( NoahLogger.log.IsDebugEnabled )
                    NoahLogger.log.DebugFormat( "Service::OnSessionChange({0})", ChangeDescription.Reason );
            }
            catch( Exception ex )
            {
                NoahLogger.log.ErrorFormat( "OnSessionChange(): Exception caught: {0}", ex );
            }
        }

        /// <summary>
        /// Our API service method declaration
        /// </summary>
        /// <param name="handle">The service handle we want to update.</param>
        /// <param name="state">The current state of our service</param>
        /// <param name="scc">The controls the service accepts.</param>
        /// <param name="waitHint">The estimated time for pending operation, in milliseconds.</param>
        /// <param name="checkPoint">This value is 0 if the service is not in a start-pending, stop-pending, or continue-pending state.</param>
        /// <returns>true unless an exception was caught.</returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        private static bool SetServiceStatus( System.IntPtr handle, State state, System.ServiceProcess.ServiceControllerStatus scc, int waitHint, int checkPoint )
        {
            try
            {
                SERVICE_STATUS serviceStatus;

                serviceStatus = new SERVICE_STATUS();
                serviceStatus.currentState = (int)state;
                // 16 is SERVICE_WIN32_OWN_PROCESS, meaning a service that runs in its own process.
                serviceStatus.serviceType = 16; // SERVICE_WIN32_OWN_PROCESS
                // Passing 0, as OnStart does, reports that the service accepts no controls at that
                // point.
                serviceStatus.controlsAccepted = (int)scc;
                serviceStatus.win32ExitCode = 0;
                serviceStatus.serviceSpecificExitCode = 0;
                serviceStatus.checkPoint = checkPoint;
                serviceStatus.waitHint = waitHint;

                // Set the serice status
                SetServiceStatus( handle, ref serviceStatus );

                return true;
            }
            catch( Exception e )
            {
                Trace.WriteLine( "Service::SetServiceStatus(): " + e.Message );
            }
            return false;
        }
    }
}
