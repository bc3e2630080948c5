using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using NoahServerLib;
using NoahServerService;
using Privevex.Utility;

[assembly: Xunit.CollectionBehavior( DisableTestParallelization = true )]

namespace NoahServerService.Tests
{
    /// <summary>
    /// The server's settings file (http) in a fresh working directory, a free port set in
    /// ServerPrefs, and the host started on them as Service.Main starts it.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        readonly string oldDirectory = Environment.CurrentDirectory;
        public readonly string Dir = Path.Combine( Path.GetTempPath(), "NoahServerServiceTests", Guid.NewGuid().ToString() );
        public readonly ushort Port = FreePort();
        public readonly HttpClient Client;
        readonly ServerHost host;

        public ServerFixture() : this( new object[0] )
        {
        }

        /// <summary>
        /// The settings file also holds these keys and values.
        /// </summary>
        protected ServerFixture( params object[] keysAndValues )
        {
            WriteSettings( Dir, null, new object[] { SettingsCollection.RESTCOMMUNICATION, true, SettingsCollection.MANAGEDDATABASEINTERFACE, "/opt/noah/db.dll" }.Concat( keysAndValues ).ToArray() );
            CopyStorage( Dir );
            Environment.CurrentDirectory = Dir;
            ServerPrefs.ServerPortNumber = Port;
            // The server settings are read once a process: each fixture's server reads its own.
            typeof( CoreUtil.ServerSettings ).GetField( "instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static ).SetValue( null, null );

            host = new ServerHost( IntPtr.Zero );
            Client = new HttpClient { BaseAddress = new Uri( "http://localhost:" + Port + "/" ) };
            WaitUntilServing( Port );
        }

        public void Dispose()
        {
            host.Dispose();
            Client.Dispose();
            Environment.CurrentDirectory = oldDirectory;
            Directory.Delete( Dir, true );
        }

        public static void WriteSettings( string dir, ushort? port, params object[] keysAndValues )
        {
            Directory.CreateDirectory( dir );
            var settings = new SettingsCollection();
            settings.Write( ServerPrefs.HOSTPROTOCOL, "http" );
            if( port != null )
                settings.Write( ServerPrefs.SERVERPORTNUMBER, port.Value );
            for( int i = 0; i < keysAndValues.Length; i += 2 )
                settings.Write( (string)keysAndValues[i], keysAndValues[i + 1] );
            settings.Save( Path.Combine( dir, SettingsCollection.SERVER_9_100_SETTINGS_FILENAME ) );
        }

        /// <summary>
        /// The global objects storage the server ships, into the server's working directory.
        /// </summary>
        public static void CopyStorage( string dir )
        {
            File.Copy( Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "GlobalObjects.stg" ), Path.Combine( dir, "GlobalObjects.stg" ) );
        }

        public static ushort FreePort()
        {
            var listener = new TcpListener( IPAddress.Loopback, 0 );
            listener.Start();
            ushort port = (ushort)( (IPEndPoint)listener.LocalEndpoint ).Port;
            listener.Stop();
            return port;
        }

        public static bool PortInUse( ushort port )
        {
            try
            {
                var listener = new TcpListener( IPAddress.Loopback, port );
                listener.Start();
                listener.Stop();
                return false;
            }
            catch( SocketException )
            {
                return true;
            }
        }

        /// <summary>
        /// `mono NoahServerService.exe console` in a fresh folder with the server's settings on a
        /// free port: test runs once it serves, with the process and the port; then the process is
        /// killed if it still runs and the folder deleted. prepare gets the folder before the start;
        /// the settings file also holds keysAndValues.
        /// </summary>
        public static void RunConsoleServer( Action<Process, ushort> test, Action<string> prepare = null, params object[] keysAndValues )
        {
            string dir = Path.Combine( Path.GetTempPath(), "NoahServerServiceTests", Guid.NewGuid().ToString() );
            ushort port = FreePort();
            WriteSettings( dir, port, keysAndValues );
            CopyStorage( dir );
            if( prepare != null )
                prepare( dir );
            var startInfo = new ProcessStartInfo( "mono", "\"" + Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "NoahServerService.exe" ) + "\" console" )
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            try
            {
                using( Process server = Process.Start( startInfo ) )
                {
                    try
                    {
                        WaitUntilServing( port );
                        test( server, port );
                    }
                    finally
                    {
                        if( !server.HasExited )
                            server.Kill();
                    }
                }
            }
            finally
            {
                Directory.Delete( dir, true );
            }
        }

        /// <summary>
        /// The host starts serving on a thread of its own: waits (at most 20 s) for any answer.
        /// </summary>
        public static void WaitUntilServing( ushort port )
        {
            using( var client = new HttpClient() )
            {
                for( int i = 0; i < 200; i++ )
                {
                    try
                    {
                        client.GetAsync( "http://localhost:" + port + "/" ).Result.Dispose();
                        return;
                    }
                    catch( AggregateException )
                    {
                        Thread.Sleep( 100 );
                    }
                }
            }
            throw new TimeoutException( "The server did not answer on port " + port );
        }
    }
}
