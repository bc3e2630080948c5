/*
 * Runs the server's business routes end to end. RunServer starts a local CloudApiServer that knows
 * one client, with the shared secret and the user "audiologist". It then starts the console server
 * pointed at that cloud server and hands each test an HttpClient rooted at api/server/ along with
 * the server's working directory. Objects travel as BinaryFormatter bytes, Base64-encoded and
 * wrapped as a JSON string: ToWire and Body build that form, FromWire undoes it, and Post joins
 * them and fails on any non-success status. Command wraps a Noah4SystemCommand, and Connect
 * registers a connection guid that later requests can name.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using NoahCloudAppApi;
using NoahServerProxy;
using NoahSystemCS_SharedLib;
using Privevex.Noah.BusinessAPI;
using Privevex.Utility;
using Xunit;

namespace NoahServerService.Tests
{
    /// <summary>
    /// The business API's requests over the server's routes, the server in a process of its own
    /// on the cloud API stand-in.
    /// </summary>
    public class BusinessServerTests
    {
        /// <summary>
        /// Given both to the cloud server's registered client and to the server as its local
        /// authorize key, so both ends hold the same value.
        /// </summary>
        const string Secret = "business-secret";

        /// <summary>
        /// The server with the stand-in as its database; events to REST clients on eventPort.
        /// </summary>
        static void RunServer( Action<HttpClient, string> test, ushort eventPort = 0 )
        {
            // A port for this run's cloud server only, asked of ServerFixture each time RunServer
            // is called.
            ushort cloudPort = ServerFixture.FreePort();
            // The cloud server is disposed only after RunConsoleServer returns, so it lives for
            // the whole life of the server process that uses it.
            using( var cloud = new CloudApiServer() )
            {
                // Registers the client id, its secret and the single user name; the user tests
                // later read back is this "audiologist".
                cloud.AddClient( "NoahDatabaseCoreCloud", Secret, "audiologist" );
                cloud.Start( "http://127.0.0.1:" + cloudPort + "/" );
                // The trailing arguments are setting name and value pairs: both the resource and
                // authorize base addresses point at the cloud server, and SIGNALRTCPPORT is
                // eventPort, 0 unless a test asks for events.
                ServerFixture.RunConsoleServer( ( server, port ) =>
                {
                    // The base address ends in a slash so relative routes such as "connect"
                    // resolve to api/server/connect; without it the last segment would be
                    // replaced.
                    using( var http = new HttpClient { BaseAddress = new Uri( "http://localhost:" + port + "/api/server/" ) } )
                        test( http, server.StartInfo.WorkingDirectory );
                }, null,
                SettingsCollection.RESOURCESERVERBASEADDRESS, "http://127.0.0.1:" + cloudPort,
                SettingsCollection.AUTHORIZESERVERBASEADDRESS, "http://127.0.0.1:" + cloudPort,
                SettingsCollection.LOCALAUTHORIZESERVERKEY, Secret,
                SettingsCollection.SIGNALRTCPPORT, (int)eventPort );
            }
        }

        /// <summary>
        /// Posts the object in its wire form (binary formatter, Base64, as a JSON string) and
        /// answers the object the server leaves in its place.
        /// </summary>
        static object Post( HttpClient http, string route, object request )
        {
            // The request body is the Base64 text serialized as a JSON string literal, so the
            // server receives a quoted string rather than a JSON object.
            using( HttpResponseMessage response = http.PostAsync( route, Body( ToWire( request ) ) ).Result )
            {
                // On failure the response body becomes the assertion message, so the server's
                // error text shows in the test output.
                Assert.True( response.IsSuccessStatusCode, response.Content.ReadAsStringAsync().Result );
                return FromWire( response );
            }
        }

        static StringContent Body( string text )
        {
            // Serializing a string gives a JSON string literal with quotes and escapes, e.g. abc
            // becomes "abc" including the quotes.
            return new StringContent( Newtonsoft.Json.JsonConvert.SerializeObject( text ), Encoding.UTF8, "application/json" );
        }

        static string ToWire( object o )
        {
            using( var stream = new MemoryStream() )
            {
                new BinaryFormatter().Serialize( stream, o );
                // Base64 turns the formatter's bytes into text that fits inside a JSON string or,
                // escaped, a query string.
                return Convert.ToBase64String( stream.ToArray() );
            }
        }

        static object FromWire( HttpResponseMessage response )
        {
            // The answer is a JSON string; a JSON null comes back as a null string and is answered
            // as a null object instead of being decoded.
            string text = Newtonsoft.Json.JsonConvert.DeserializeObject<string>( response.Content.ReadAsStringAsync().Result );
            if( text == null )
                return null;
            using( var stream = new MemoryStream( Convert.FromBase64String( text ) ) )
                return new BinaryFormatter().Deserialize( stream );
        }

        static object Command( HttpClient http, Noah4SystemCommandEnum command, object data, Guid? connectionGuid = null )
        {
            // Without a connection guid the route gets no query string; with one the request
            // carries ?connectionGuid= followed by the guid in its default hyphenated form.
            return Post( http, "handle-noah-data-object-wrapper" + ( connectionGuid == null ? "" : "?connectionGuid=" + connectionGuid ), new Noah4SystemCommand { Command = command, Data = data } );
        }

        static bool Connect( HttpClient http, Guid connectionGuid, string userName )
        {
            // Every parameter of connect sits in the query and the body is empty; the answer text
            // is parsed as a bool, so any other body makes bool.Parse throw.
            using( HttpResponseMessage response = http.PutAsync( "connect?clientIP=127.0.0.1&computerName=pc&userId=1&userName=" + userName + "&enableUserLimit=false&remoteProcessId=1&connectionGuid=" + connectionGuid + "&clientVersion=4.4", new StringContent( "" ) ).Result )
                return bool.Parse( response.Content.ReadAsStringAsync().Result );
        }

        /// <summary>
        /// A patient put, read and updated, a session with an action, the users and the
        /// connection's user, over handle-noah-data-object-wrapper; an unknown command is refused.
        /// </summary>
        [Fact]
        public void TheBusinessApisCommandsReachTheDatabase()
        {
            RunServer( ( http, dir ) =>
            {
                // A patient without an ID is sent; the answer carries the ID the database
                // assigned, which must be positive.
                var patient = (Noah4Patient)Command( http, Noah4SystemCommandEnum.UpdatePatient, new Noah4Patient { FirstName = "Ann", LastName = "Smith", PatientNo = "P1", Gender = 2, BirthDate = new DateTime( 1950, 3, 4 ) } );
                Assert.True( patient.ID > 0 );
                patient.LastName = "Jones";
                // Sent again with its ID, the patient is updated; the read-back below checks the
                // new last name and that the birth date survived.
                Command( http, Noah4SystemCommandEnum.UpdatePatient, patient );
                var read = (Noah4Patient)Command( http, Noah4SystemCommandEnum.GetPatient, patient.ID );
                Assert.Equal( "Jones", read.LastName );
                Assert.Equal( new DateTime( 1950, 3, 4 ), read.BirthDate );

                var session = (Noah4Session)Command( http, Noah4SystemCommandEnum.CreateNewSession, new Noah4Session { PatientID = patient.ID, CreateDate = DateTime.Now } );
                // The action needs the session's ID from the previous answer, so session and
                // action must be created in this order.
                var action = (Noah4Action)Command( http, Noah4SystemCommandEnum.CreateNewActionWithGUID, new Noah4Action { SessionID = session.ID, ModuleID = 3, DataTypeCode = 1, Description = "Audiogram", ActionGUID = Guid.NewGuid(), PublicBlob = new byte[] { 1, 2 }, PrivateBlob = new byte[] { 3 } } );
                // The session holds exactly this one action, so its action ID list is a single
                // element.
                Assert.Equal( new[] { action.ID }, (int[])Command( http, Noah4SystemCommandEnum.GetSessionActionsId, session.ID ) );
                Assert.Equal( new byte[] { 1, 2 }, ( (Noah4Action)Command( http, Noah4SystemCommandEnum.GetAction, action.ID ) ).PublicBlob );

                // The cloud server knows one user, so GetUsers must answer exactly one.
                Noah4User user = Assert.Single( (Noah4User[])Command( http, Noah4SystemCommandEnum.GetUsers, new Noah4UserRequest() ) );
                Assert.Equal( "audiologist", user.UserName );
                var connectionGuid = Guid.NewGuid();
                Assert.True( Connect( http, connectionGuid, "JD" ) );
                // GetUserName is sent as a NoahDataWrapper, not a Noah4SystemCommand, and answers
                // the user name given at connect time for that guid.
                Assert.Equal( "JD", Post( http, "handle-noah-data-object-wrapper?connectionGuid=" + connectionGuid, new NoahDataWrapper { Command = "GetUserName" } ) );

                // Posted directly instead of through Post, which would assert success; an unknown
                // command must give 400 with the command named in the body.
                using( HttpResponseMessage response = http.PostAsync( "handle-noah-data-object-wrapper", Body( ToWire( new NoahDataWrapper { Command = "Nonsense" } ) ) ).Result )
                {
                    Assert.Equal( HttpStatusCode.BadRequest, response.StatusCode );
                    Assert.Contains( "Unknown request of the business API: Nonsense", response.Content.ReadAsStringAsync().Result );
                }
            } );
        }

        /// <summary>
        /// handle-noah-data-object-wrapper-in-db answers the database's notification of the wrapper;
        /// handle-noah-engine-data-object hands back an object that is no configuration data.
        /// </summary>
        [Fact]
        public void TheDatabaseHandlesDataObjectWrappersAndEngineDataObjects()
        {
            RunServer( ( http, dir ) =>
            {
                // A database-notification wrapper for Patient objects carrying one ID, 7.
                var wrapper = new NoahDataObjectWrapper { m_NoahDataObjectWrapperType = NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeDatabaseNotification0, m_Type = typeof( NoahDataObjects.Patient ), m_objGuid = Guid.NewGuid(), m_intIDList = new[] { 7 } };
                // The wrapper travels in the query string, so its Base64 is escaped; a raw '+',
                // '/' or '=' would be misread there.
                using( HttpResponseMessage response = http.PostAsync( "handle-noah-data-object-wrapper-in-db?noahDataObjectWrapper=" + Uri.EscapeDataString( ToWire( wrapper ) ), new StringContent( "" ) ).Result )
                {
                    // The answer maps Patient to Patients, reports RequestCompleted and echoes the
                    // wrapper's guid and IDs.
                    var notification = (DatabaseNotification)FromWire( response );
                    Assert.Equal( DatabaseNotification.DataObjectTypes.Patients, notification.DataObjectType );
                    Assert.Equal( DatabaseNotification.Reasons.RequestCompleted, notification.Reason );
                    Assert.Equal( wrapper.m_objGuid, notification.RequestGuid );
                    Assert.Equal( new[] { 7 }, notification.IDs );
                }
                // A plain string is no configuration data, so it must come back unchanged.
                Assert.Equal( "engine data", Post( http, "handle-noah-engine-data-object", "engine data" ) );
            } );
        }

        /// <summary>
        /// dataaccessnologin answers the users to sign in as; update-schema-validation-files unpacks
        /// two schema files into the schema folder and raises the schema files version.
        /// </summary>
        [Fact]
        public void UsersBeforeSignInAndNewSchemaFiles()
        {
            RunServer( ( http, dir ) =>
            {
                // An empty user array is posted, and the answer is the cloud's single user.
                Noah4User user = Assert.Single( (Noah4User[])Post( http, "dataaccessnologin", new Noah4User[0] ) );
                Assert.Equal( "audiologist", user.UserName );

                // leaveOpen is true so the MemoryStream stays usable after the archive is
                // disposed; disposing writes the zip's central directory, so ToArray must come
                // after the using block.
                var zip = new MemoryStream();
                using( var archive = new ZipArchive( zip, ZipArchiveMode.Create, true ) )
                {
                    foreach( string name in new[] { "NoahAudiogram.xsd", "NoahNotes.xsd" } )
                        using( var writer = new StreamWriter( archive.CreateEntry( name ).Open() ) )
                            writer.Write( "<schema name='" + name + "'/>" );
                }
                // The zip bytes go Base64 in the query, escaped like the wrapper above.
                using( HttpResponseMessage response = http.PutAsync( "update-schema-validation-files?zipFile=" + Uri.EscapeDataString( Convert.ToBase64String( zip.ToArray() ) ), new StringContent( "" ) ).Result )
                    Assert.Equal( HttpStatusCode.OK, response.StatusCode );
                Assert.Equal( "<schema name='NoahNotes.xsd'/>", File.ReadAllText( Path.Combine( dir, "Schemas", "NoahNotes.xsd" ) ) );
                Assert.True( File.Exists( Path.Combine( dir, "Schemas", "NoahAudiogram.xsd" ) ) );
                var settings = new SettingsCollection();
                // The settings file in the working directory records the schema files version.
                settings.Load( Path.Combine( dir, SettingsCollection.SERVER_9_100_SETTINGS_FILENAME ) );
                // Read falls back to 0 when the entry is missing; after one update the version
                // must be exactly 1.
                Assert.Equal( 1, Convert.ToInt32( settings.Read( SettingsCollection.XSDSCHEMAFILESVERSION, 0 ) ) );
            } );
        }

        /// <summary>
        /// A client connected over REST gets send-event-to-all and the change events of the
        /// commands as JSON lines on its event port; SkipSendEvent sends none.
        /// </summary>
        [Fact]
        public void ARestClientGetsTheServersEvents()
        {
            ushort eventPort = ServerFixture.FreePort();
            var listener = new TcpListener( IPAddress.Loopback, eventPort );
            // The listener is started before the server, so that with SIGNALRTCPPORT set to its
            // port the server has an endpoint to connect to.
            listener.Start();
            try
            {
                RunServer( ( http, dir ) =>
                {
                    // Connects a REST client so the server has a recipient for its events.
                    Assert.True( Connect( http, Guid.NewGuid(), "JD" ) );
                    using( HttpResponseMessage response = http.PostAsync( "send-event-to-all?eventType=ImportFinished&param4=done", new StringContent( "" ) ).Result )
                        Assert.Equal( HttpStatusCode.OK, response.StatusCode );
                    // SkipSendEvent is set on this update, so "Quiet" must raise no line; the
                    // first patient line read is the one for "Told".
                    Post( http, "handle-noah-data-object-wrapper", new Noah4SystemCommand { Command = Noah4SystemCommandEnum.UpdatePatient, Data = new Noah4Patient { LastName = "Quiet" }, SkipSendEvent = true } );
                    var patient = (Noah4Patient)Command( http, Noah4SystemCommandEnum.UpdatePatient, new Noah4Patient { LastName = "Told" } );
                    Command( http, Noah4SystemCommandEnum.SendImportEvent, new Noah4Notification { NotificationType = Noah4NotificationTypeEnum.Patient, PatientID = 42 } );

                    // Accepted only after all requests; the connection waits in the listener's
                    // backlog and the lines in the socket until read.
                    using( TcpClient client = listener.AcceptTcpClient() )
                    using( var reader = new StreamReader( client.GetStream() ) )
                    {
                        // ReadLine blocks, so a 10-second timeout makes a missing line fail the
                        // test instead of hanging it.
                        client.ReceiveTimeout = 10000;
                        // Lines arrive in request order: ImportFinished as EventType 4 with its
                        // param4, then each patient change as EventType 2 with Param4 "<id>;0",
                        // e.g. "42;0" for the import event.
                        Assert.Equal( "{\"EventType\":4,\"Param4\":\"done\"}", reader.ReadLine() );
                        Assert.Equal( "{\"EventType\":2,\"Param4\":\"" + patient.ID + ";0\"}", reader.ReadLine() );
                        Assert.Equal( "{\"EventType\":2,\"Param4\":\"42;0\"}", reader.ReadLine() );
                    }
                }, eventPort );
            }
            finally
            {
                // Stopped in finally so the port is released even when an assertion fails.
                listener.Stop();
            }
        }
    }
}
