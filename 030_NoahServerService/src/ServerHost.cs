using System;
using CoreUtil;
using Microsoft.Owin.Hosting;
using System.Threading;
using log4net;
using System.Runtime.CompilerServices;
using NoahServerLib;

namespace NoahServerService
{
    /// <summary>
    /// Hosts the server under the base class; the constructor sets the shared static address,
    /// records the start time, gets a connector and starts a separate thread for the work.
    /// </summary>
    public class ServerHost : ServerHostBase
    {
        IServerConnector connector;
        NoahServerCore.ServerCore serverCore;

        public static bool MutexAquired = false;
        private static ushort portNumber;
        private static string baseAddress;
        private static IDisposable restAPIServer = null;
        private static Thread mutexThread = null;
        private static readonly ManualResetEvent mutexRelease = new ManualResetEvent( false );

        [MethodImpl( MethodImplOptions.NoInlining )]
        public ServerHost( IntPtr hService ) : base()
        {
            portNumber = ServerPrefs.ServerPortNumber;

            baseAddress = NoahServerLib.ServerPrefs.HostProtocol + "://localhost:" + portNumber.ToString();
            // This runs before the try block, so anything it throws reaches the caller rather than
            // the handler below.
            aquireMutexThread();

            try
            {
                CoreUtil.ServerSettings.Instance.StartTime = DateTime.Now;

                // The server core's managers, which the REST API and the remoting clients use.
                serverCore = NoahServerCore.ServerCore.Start();

                connector = ServerConnectorFactory.GetServerConnector();

                if( NoahLogger.log.IsDebugEnabled )
                    NoahLogger.log.DebugFormat("Winsock Server base address is {0}", baseAddress );

                // Create a new thread for hosting Windsock on
                Thread serverHostThread = new Thread( DoWork );
                // The constructor returns without waiting on this thread, so the caller cannot
                // tell from its return whether hosting started.
                serverHostThread.Start();
            }
            catch( Exception ex )
            {
                // Exceptions from this block are logged, written to the console, the host is
                // released and the exception rethrown, so a caller such as OnStart sees it.
                NoahLogger.log.ErrorFormat( "connector.ListenWS() Exception caught: {0}", ex.ToString() );
                Console.WriteLine( "connector.ListenWS() Exception caught:");
                Console.WriteLine(ex.ToString());
                Dispose();
                throw;
            }
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        private static void DoWork()
        {
            try
            {
                restAPIServer = WebApp.Start<Startup>( baseAddress );
                NoahLogger.log.InfoFormat( "REST API server listening on {0}", baseAddress );

                // Returns when the connector is closed.
                ServerConnectorFactory.GetServerConnector().ListenWS();
            }
            catch( Exception ex )
            {
                NoahLogger.log.ErrorFormat( "DoWork(): Exception caught: {0}", ex );
                Console.WriteLine( "DoWork(): Exception caught:" );
                Console.WriteLine( ex.ToString() );
            }
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public override void Dispose()
        {
            try
            {
                if( restAPIServer != null )
                    restAPIServer.Dispose();
                restAPIServer = null;

                if( connector != null )
                    connector.Close();

                if( serverCore != null )
                    serverCore.Dispose();
                serverCore = null;
            }
            catch( Exception ex )
            {
                NoahLogger.log.ErrorFormat( "ServerHost.Dispose(): Exception caught: {0}", ex );
            }

            // The mutex is released by the thread that holds it.
            mutexRelease.Set();
            if( mutexThread != null )
                mutexThread.Join();
            mutexThread = null;
        }

        /// <summary>
        /// Acquires the single-instance mutex on a thread of its own, which holds it until Dispose;
        /// throws if another server holds it.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        private static void aquireMutexThread()
        {
            var mutexTaken = new ManualResetEvent( false );
            mutexRelease.Reset();

            Thread thread = new Thread( () =>
            {
                MutexAquired = AcquireMutex();
                mutexTaken.Set();
                if( MutexAquired )
                {
                    mutexRelease.WaitOne();
                    ReleaseMutex();
                }
            } );
            thread.IsBackground = true;
            thread.Start();
            mutexTaken.WaitOne();

            if( !MutexAquired )
                throw new ApplicationException( "ServerHost: another server holds the server host mutex." );
            mutexThread = thread;
        }
    }
}
