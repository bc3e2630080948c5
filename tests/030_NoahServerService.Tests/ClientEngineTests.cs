/*
 * Runs the client engine (ClientApp with Global.g_Root) and the client service executable against
 * servers started by ServerFixture.RunConsoleServer. Each test checks the server's view through
 * its connected-clients route. Clients reads that list, and WaitFor polls a condition up to 200
 * times 100 ms apart (about 20 seconds) before asserting it once more. RunServerAndEngine adds a
 * local CloudApiServer with one named user and hands the test the engine's BusinessAPI. Run sends
 * commands the way the server's route receives them, Import drives Nhax_Import patient by patient,
 * and Sessions counts a patient's sessions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using NoahCloudAppApi;
using NoahServerLib;
using NoahSystemCS_SharedLib;
using NoahWebIntegration;
using PatientManagerServer.ImportExport;
using Privevex.Noah.BusinessAPI;
using Privevex.Noah.ClientCore;
using Privevex.Utility;
using Xunit;

namespace NoahServerService.Tests
{
    /// <summary>
    /// 017's engine (as 018 runs it) against the server in a process of its own, at the client's
    /// default server (localhost:8085).
    /// </summary>
    public class ClientEngineTests
    {
        /// <summary>
        /// A fresh HttpClient per call; the route answers a JSON array of ConnectedClientInfo.
        /// </summary>
        static ConnectedClientInfo[] Clients( ushort port )
        {
            using( var http = new HttpClient() )
                return Newtonsoft.Json.JsonConvert.DeserializeObject<ConnectedClientInfo[]>( http.GetStringAsync( "http://localhost:" + port + "/api/server/connected-clients" ).Result );
        }

        static void WaitFor( Func<bool> condition )
        {
            for( int i = 0; i < 200 && !condition(); i++ )
                Thread.Sleep( 100 );
            // Checked once more after the loop, so a condition that never turned true fails as an
            // assertion instead of passing silently.
            Assert.True( condition() );
        }

        [Fact]
        public void TheClientServiceIsConnectedUntilReturn()
        {
            ServerFixture.RunConsoleServer( ( server, port ) =>
            {
                // The client service runs as its own process in console mode, with stdin and
                // stdout redirected; a line written to stdin is what ends it.
                var startInfo = new ProcessStartInfo( "mono", "\"" + Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "Privevex.Noah.ClientService.exe" ) + "\" -console" )
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                };
                using( Process client = Process.Start( startInfo ) )
                {
                    try
                    {
                        // The client counts as connected once the server lists an entry whose
                        // RemoteProcessId is this process's id.
                        WaitFor( () => Clients( port ).Any( c => c.RemoteProcessId == client.Id ) );
                        client.StandardInput.WriteLine();
                        Assert.True( client.WaitForExit( 20000 ) );
                        Assert.Equal( 0, client.ExitCode );
                        // After a clean exit with code 0 the server must list no client, so the
                        // service disconnected on its way out.
                        Assert.Empty( Clients( port ) );
                    }
                    finally
                    {
                        // Killed only if still running, so a failed assertion leaves no stray
                        // process behind.
                        if( !client.HasExited )
                            client.Kill();
                    }
                }
            } );
        }

        [Fact]
        public void TheEnginePingsGetsTheServersEventsAndConnectsAgainAfterTheServerStopped()
        {
            var app = new ClientApp();
            var events = new List<NotifyEventArgs>();
            Privevex.Noah.ClientIF.INoahClient nc;
            int instanceId;
            ClientRoot root = null;
            // The handler and the readers lock the list, since events may be raised away from the
            // test thread.
            EventHandler<NotifyEventArgs> handler = ( s, e ) => { lock( events ) events.Add( e ); };
            try
            {
                ServerFixture.RunConsoleServer( ( server, port ) =>
                {
                    Assert.True( app.Start( new string[0], out nc, out instanceId ) );
                    root = Global.g_Root;
                    root.ServerEvent += handler;
                    Assert.True( root.IsConnected );
                    root.PingInterval = 200;
                    root.PingTimerEnable( true );
                    // The connect-time LastPing of the single client is the baseline; with a 200
                    // ms ping interval the server's value must move past it.
                    DateTime connected = Clients( port ).Single().LastPing;
                    WaitFor( () => Clients( port ).Single().LastPing > connected );

                    using( var http = new HttpClient() )
                        Assert.True( http.PostAsync( "http://localhost:" + port + "/api/server/send-event-to-all?eventType=PatientUpdated&param4=7;0", new StringContent( "" ) ).Result.IsSuccessStatusCode );
                    WaitFor( () => { lock( events ) return events.Count == 1; } );
                    Assert.Equal( 2, events[0].EventType );
                    Assert.Equal( "7;0", events[0].Param4 );

                    // Standby drops the connection, resume connects again at once.
                    root.Standby();
                    Assert.Empty( Clients( port ) );
                    root.Resume( true );
                    // After Resume the server lists one client with the same ConnectionGuid the
                    // root holds.
                    Assert.Equal( root.ConnectionGuid, Clients( port ).Single().ConnectionGuid );

                    // A line on the server's stdin stops it; once it has exited the engine must
                    // report itself disconnected.
                    server.StandardInput.WriteLine();
                    Assert.True( server.WaitForExit( 20000 ) );
                    WaitFor( () => !root.IsConnected );
                } );
                // The next ping finds the server started again.
                ServerFixture.RunConsoleServer( ( server, port ) => WaitFor( () => Clients( port ).Any( c => c.ConnectionGuid == root.ConnectionGuid ) ) );
            }
            finally
            {
                // root stays null if the first server run failed before Start, so there is nothing
                // to detach.
                if( root != null )
                {
                    root.ServerEvent -= handler;
                    // The handler is detached and the ping interval set back to 30000 ms before
                    // the app stops.
                    root.PingInterval = 30000;
                }
                app.Stop();
            }
        }

        /// <summary>
        /// Shared by the cloud server's client and the server's local authorize key in
        /// RunServerAndEngine.
        /// </summary>
        const string Secret = "engine-secret";

        /// <summary>
        /// The server on a fresh cloud stand-in whose client signs in as userName; test gets the
        /// running engine's business API.
        /// </summary>
        static void RunServerAndEngine( string userName, Action<BusinessAPI> test )
        {
            ushort cloudPort = ServerFixture.FreePort();
            using( var cloud = new CloudApiServer() )
            {
                // The cloud client signs in as userName, so two runs can give their databases
                // different users.
                cloud.AddClient( "NoahDatabaseCoreCloud", Secret, userName );
                cloud.Start( "http://127.0.0.1:" + cloudPort + "/" );
                ServerFixture.RunConsoleServer( ( server, port ) =>
                {
                    var app = new ClientApp();
                    Privevex.Noah.ClientIF.INoahClient nc;
                    int instanceId;
                    app.Start( new string[0], out nc, out instanceId );
                    try
                    {
                        test( Global.g_Root.BusinessAPI );
                    }
                    finally
                    {
                        // The app is stopped inside the server callback, so the engine shuts down
                        // while the server is still running.
                        app.Stop();
                    }
                }, null,
                SettingsCollection.RESOURCESERVERBASEADDRESS, "http://127.0.0.1:" + cloudPort,
                SettingsCollection.AUTHORIZESERVERBASEADDRESS, "http://127.0.0.1:" + cloudPort,
                SettingsCollection.LOCALAUTHORIZESERVERKEY, Secret );
            }
        }

        static object Run( BusinessAPI api, Noah4SystemCommandEnum command, object data )
        {
            object o = new Noah4SystemCommand { Command = command, Data = data };
            // HandleNoahDataWrapper takes the command by reference and leaves its answer in o,
            // which Run then returns.
            api.HandleNoahDataWrapper( ref o );
            return o;
        }

        /// <summary>
        /// Imports every patient of the archive, each as choose sets it (given its index).
        /// </summary>
        static int[] Import( BusinessAPI api, string file, Action<Noah4PatientDirectory, int> choose )
        {
            var errors = new List<PatientError>();
            var ids = new List<int>();
            // Errors are collected in the list instead of thrown, and are asserted empty once the
            // import has finished.
            using( var import = new Nhax_Import( file, api, false, "pw", errors ) )
            {
                import.NHAx_ImportUserSection();
                foreach( Noah4PatientDirectory entry in import.GetPatientDirectory() )
                {
                    // choose gets the entry's position (ids.Count before adding), so tests can set
                    // forcedid from an earlier import's ids by index.
                    choose( entry, ids.Count );
                    bool inaccessible;
                    ids.Add( import.ImportPatient( entry, null, out inaccessible, null ) );
                }
                import.NHAX_ImportFinalize();
            }
            Assert.Empty( errors );
            return ids.ToArray();
        }

        static int Sessions( BusinessAPI api, int patientId )
        {
            // Counts the sessions GetSessionsXml answers for the patient; a patient without
            // sessions gives 0.
            return ( (Noah4Session[])Run( api, Noah4SystemCommandEnum.GetSessionsXml, patientId ) ).Length;
        }

        [Fact]
        public void TheEngineExportsTwoPatientsAndImportsThemNewReplacedAndMerged()
        {
            // A unique name in the temp folder, deleted in finally even if either run fails.
            string file = Path.Combine( Path.GetTempPath(), Guid.NewGuid() + ".nhax" );
            try
            {
                RunServerAndEngine( "audiologist", api =>
                {
                    var ann = (Noah4Patient)Run( api, Noah4SystemCommandEnum.UpdatePatient, new Noah4Patient { FirstName = "Ann", LastName = "Lund", PatientGUID = Guid.NewGuid() } );
                    var bo = (Noah4Patient)Run( api, Noah4SystemCommandEnum.UpdatePatient, new Noah4Patient { FirstName = "Bo", LastName = "Berg", PatientGUID = Guid.NewGuid() } );
                    // Ann gets one session with one action while Bo gets none, so session counts
                    // later tell the two apart.
                    var session = (Noah4Session)Run( api, Noah4SystemCommandEnum.CreateNewSession, new Noah4Session { PatientID = ann.ID, CreateDate = DateTime.Now } );
                    Run( api, Noah4SystemCommandEnum.CreateNewActionWithGUID, new Noah4Action { SessionID = session.ID, ModuleID = 301, DataTypeCode = 3, DataFmtStd = 1, CreateDate = DateTime.Now, ActionGUID = Guid.NewGuid(), PublicBlob = new byte[] { 1, 2, 3 } } );
                    // Both patients and the users go into one archive under the password "pw",
                    // which the imports below use too.
                    using( var export = new Nhax_Export( file, api, "pw", true ) )
                    {
                        export.ExportPatient( ann.ID );
                        export.ExportPatient( bo.ID );
                        export.ExportUsers();
                        export.NHAX_ExportFinalize();
                    }
                } );

                // Another database, whose user is someone else.
                RunServerAndEngine( "clerk", api =>
                {
                    // Default options import both as new patients, in archive order: Lund, then
                    // Berg.
                    int[] added = Import( api, file, ( e, i ) => { } );
                    Assert.Equal( new[] { "Lund", "Berg" }, added.Select( id => ( (Noah4Patient)Run( api, Noah4SystemCommandEnum.GetPatient, id ) ).LastName ) );
                    Assert.Equal( 1, Sessions( api, added[0] ) );
                    // The cloud's patients and actions keep no user, so the archive names none: a
                    // new user is created as the import creates one.
                    int userId = (int)Run( api, Noah4SystemCommandEnum.UpdateUser, new Noah4User { Initials = "AUD", UserName = "audiologist", ImportedInitials = "AUD" } );
                    Assert.Equal( "AUD", ( (Noah4User)Run( api, Noah4SystemCommandEnum.GetUserByID, userId ) ).Initials );

                    // Replace, with forcedid set to the first import's ids: the old Ann is gone
                    // and the new one holds the single session.
                    int[] replaced = Import( api, file, ( e, i ) => { e.ImportOption = NativeImportOptions.Replace; e.forcedid = added[i]; } );
                    Assert.Null( Run( api, Noah4SystemCommandEnum.GetPatient, added[0] ) );
                    Assert.Equal( 1, Sessions( api, replaced[0] ) );

                    // Merge into the replaced patients keeps their ids; Ann's imported session
                    // joins the existing one for 2 in all, and Bo still has none.
                    int[] merged = Import( api, file, ( e, i ) => { e.ImportOption = NativeImportOptions.Merge; e.forcedid = replaced[i]; } );
                    Assert.Equal( replaced, merged );
                    Assert.Equal( 2, Sessions( api, replaced[0] ) );
                    Assert.Equal( 0, Sessions( api, replaced[1] ) );
                } );
            }
            finally
            {
                File.Delete( file );
            }
        }
    }
}
