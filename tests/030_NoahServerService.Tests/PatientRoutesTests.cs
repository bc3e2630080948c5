/*
 * Each test builds its own CloudApiServer on a free loopback port, registers a client with the
 * shared secret and manufacturer 7, and starts the console server process pointed at it. The
 * server's resource address, authorize address and local key all point at that cloud server. The
 * test body gets an HttpClient based at api/patients/. Call sends JSON, or an empty body for
 * non-GET verbs, checks the expected status and parses the reply. The tests cover patient creation
 * and lookup, identifications, sessions, setups, and locks held per connection GUID. They also
 * cover remoting callbacks for select and update events, and the error shapes for a missing
 * patient or a bad body. Every test starts from a fresh server, so patient ids are taken from the
 * POST replies rather than fixed.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using NoahCloudAppApi;
using NoahServerLib;
using Privevex.Utility;
using Xunit;

namespace NoahServerService.Tests
{
    /// <summary>
    /// The api/patients routes of the console server in a process of its own, its data manager
    /// signed in at the cloud API stand-in (manufacturer 7 known there) on a free loopback port.
    /// </summary>
    public class PatientRoutesTests
    {
        /// <summary>
        /// The same value is registered as the client secret at the cloud API and passed to the
        /// server as its local authorize key, so both sides agree.
        /// </summary>
        const string Secret = "server-secret";

        /// <summary>
        /// MarshalByRefObject makes the server's Notify calls run in this test process. Events
        /// queues them so the test can wait for each one with a timeout.
        /// </summary>
        class Client : MarshalByRefObject, INoahClient
        {
            public readonly BlockingCollection<NotifyEventArgs> Events = new BlockingCollection<NotifyEventArgs>();

            public void Notify( NotifyEventArgs args )
            {
                Events.Add( args );
            }
        }

        static void Run( Action<HttpClient> test )
        {
            // The cloud server's using block keeps it alive until the console server run, and with
            // it the test, has finished.
            string address = "http://127.0.0.1:" + ServerFixture.FreePort();
            using( var cloud = new CloudApiServer() )
            {
                // Manufacturer 7 must be known here for the identification test's searches by
                // manufacturer.
                cloud.AddClient( "NoahDatabaseCoreCloud", Secret, "server" );
                cloud.AddManufacturer( 7, "Acme" );
                cloud.Start( address + "/" );
                // Null adds no files to the server directory. The three pairs point the resource
                // and authorize addresses at the cloud server and give the server the shared key.
                ServerFixture.RunConsoleServer( ( server, port ) =>
                {
                    using( var http = new HttpClient { BaseAddress = new Uri( "http://localhost:" + port + "/api/patients/" ) } )
                        test( http );
                }, null,
                SettingsCollection.RESOURCESERVERBASEADDRESS, address,
                SettingsCollection.AUTHORIZESERVERBASEADDRESS, address,
                SettingsCollection.LOCALAUTHORIZESERVERKEY, Secret );
            }
        }

        /// <summary>
        /// The reply's JSON after checking its status.
        /// </summary>
        static JToken Call( HttpClient http, HttpMethod method, string route, string json = null, HttpStatusCode expected = HttpStatusCode.OK )
        {
            var request = new HttpRequestMessage( method, route );
            // GET requests go without content. Other verbs always carry some: the JSON, or an
            // empty byte array when json is null.
            if( method != HttpMethod.Get )
                request.Content = json != null ? new StringContent( json, Encoding.UTF8, "application/json" ) : new ByteArrayContent( new byte[0] );
            using( HttpResponseMessage response = http.SendAsync( request ).Result )
            {
                string text = response.Content.ReadAsStringAsync().Result;
                // The failure message carries the actual status and body.
                Assert.True( expected == response.StatusCode, response.StatusCode + " " + text );
                // Every reply must be JSON, including the bare true or false of many routes.
                return JToken.Parse( text );
            }
        }

        static int NewPatient( HttpClient http )
        {
            // A minimal patient; only its id is needed by the tests that use it.
            return (int)Call( http, HttpMethod.Post, "", "{\"FirstName\":\"Ann\",\"LastName\":\"Smith\",\"Sex\":2}" )["PatientID"];
        }

        [Fact]
        public void PatientsAndTheirIdentifications()
        {
            Run( http =>
            {
                // The reply is the created patient, with the PatientID and PatientGuid that the
                // server assigned.
                JToken posted = Call( http, HttpMethod.Post, "", "{\"FirstName\":\"Ann\",\"LastName\":\"Smith\",\"PatientNo\":\"P-1\",\"DateOfBirth\":\"1970-05-01T00:00:00\"}" );
                int id = (int)posted["PatientID"];
                Assert.Equal( "Smith", (string)Call( http, HttpMethod.Get, id.ToString() )["LastName"] );
                // The byguid route resolves the GUID from the post reply to the same id.
                Assert.Equal( id, (int)Call( http, HttpMethod.Get, "byguid/" + posted["PatientGuid"] )["PatientID"] );

                string identification = "{\"ManufacturerID\":7,\"Identification\":\"ID-77\"}";
                // The same body serves the put and the delete. The search by identification and
                // manufacturer returns an array of patient ids.
                Assert.True( (bool)Call( http, HttpMethod.Put, id + "/identification", identification ) );
                Assert.Equal( new[] { id }, Call( http, HttpMethod.Get, "?identification=ID-77&manufacturerId=7" ).ToObject<int[]>() );
                Assert.True( (bool)Call( http, HttpMethod.Delete, id + "/identification", identification ) );
                Assert.Empty( Call( http, HttpMethod.Get, "?identification=ID-77&manufacturerId=7" ) );
            } );
        }

        [Fact]
        public void SessionsOfAPatient()
        {
            Run( http =>
            {
                int id = NewPatient( http );
                // The body is a JSON string whose content is the session's JSON, and the reply is
                // likewise a string holding JSON, hence the second parse.
                JToken stored = JToken.Parse( (string)Call( http, HttpMethod.Post, id + "/sessions?connectionGuid=" + Guid.NewGuid(), "\"{\\\"CreateDate\\\":\\\"2026-12-01T10:00:00\\\"}\"" ) );
                Assert.Equal( id, (int)stored["PatientID"] );
                // The new patient has exactly one session, the one just stored.
                JToken session = Call( http, HttpMethod.Get, id + "/sessions" ).Single();
                Assert.Equal( (int)stored["SessionID"], (int)session["SessionID"] );
                Assert.Equal( (string)stored["SessionGuid"], (string)session["SessionGuid"] );
            } );
        }

        [Fact]
        public void SetupsOfAPatient()
        {
            Run( http =>
            {
                int id = NewPatient( http );
                // Module 301's setup is read back three ways: by setup as a plain string, by
                // setups as items with Data, and by setups/301 as the patients that have one.
                Assert.True( (bool)Call( http, HttpMethod.Put, id + "/setup?moduleId=301", "{\"SetupData\":\"AQID\"}" ) );
                Assert.Equal( "AQID", (string)Call( http, HttpMethod.Get, id + "/setup?moduleId=301" ) );
                Assert.Equal( "AQID", (string)Call( http, HttpMethod.Get, id + "/setups?moduleId=301" ).Single()["Data"] );
                Assert.Equal( id, (int)Call( http, HttpMethod.Get, "setups/301" ).Single()["PatientID"] );

                // After the delete, setups is an empty array and setup answers JSON null.
                Assert.True( (bool)Call( http, HttpMethod.Delete, id + "/setups?moduleId=301" ) );
                Assert.Empty( Call( http, HttpMethod.Get, id + "/setups?moduleId=301" ) );
                Assert.Equal( JTokenType.Null, Call( http, HttpMethod.Get, id + "/setup?moduleId=301" ).Type );
            } );
        }

        /// <summary>
        /// A lock is the connection's: another connection is refused the lock, the unlock and a
        /// session, until unlock-lock hands the lock over or unlock-all clears it.
        /// </summary>
        [Fact]
        public void APatientLockedByOneConnectionIsRefusedToAnother()
        {
            Run( http =>
            {
                int id = NewPatient( http );
                // The two GUIDs act as two separate client connections.
                Guid a = Guid.NewGuid(), b = Guid.NewGuid();
                Assert.True( (bool)Call( http, HttpMethod.Put, id + "/lock?userId=3&connectionGuid=" + a )["Locked"] );
                // A refused lock reports the holder's user id and connection GUID.
                JToken refused = Call( http, HttpMethod.Put, id + "/lock?userId=4&connectionGuid=" + b );
                Assert.False( (bool)refused["Locked"] );
                Assert.Equal( 3, (int)refused["LockedByUserID"] );
                Assert.Equal( a, (Guid)refused["LockedByConnectionGuid"] );
                // Connection b cannot unlock a's lock; the route answers false and the lock stays.
                Assert.False( (bool)Call( http, HttpMethod.Put, id + "/unlock?connectionGuid=" + b ) );
                // A session post from b is refused with 400 while a holds the lock. The body is an
                // empty session JSON inside a string.
                Assert.Equal( "The patient is locked by another connection.", (string)Call( http, HttpMethod.Post, id + "/sessions?connectionGuid=" + b, "\"{}\"", HttpStatusCode.BadRequest )["Message"] );

                // unlock-lock moves the lock from connection a to b, with user 4, so a is refused
                // next.
                Assert.True( (bool)Call( http, HttpMethod.Put, id + "/unlock-lock?oldConnectionGuid=" + a + "&userId=4&connectionGuid=" + b )["Locked"] );
                Assert.False( (bool)Call( http, HttpMethod.Put, id + "/lock?userId=3&connectionGuid=" + a )["Locked"] );
                // unlock-all clears the lock whoever holds it, so a can lock again, and its own
                // unlock then answers true.
                Assert.True( (bool)Call( http, HttpMethod.Put, "unlock-all" ) );
                Assert.True( (bool)Call( http, HttpMethod.Put, id + "/lock?userId=3&connectionGuid=" + a )["Locked"] );
                Assert.True( (bool)Call( http, HttpMethod.Put, id + "/unlock?connectionGuid=" + a ) );
            } );
        }

        /// <summary>
        /// A client connected over remoting with a callback is told to select a patient, and gets
        /// the updated event with the patient and the sender's cookie.
        /// </summary>
        [Fact]
        public void AClientConnectedWithACallbackSelectsAndGetsTheUpdatedEvent()
        {
            Run( http =>
            {
                int id = NewPatient( http );
                var client = new Client();
                var info = new ConnectedClientInfo { ConnectionGuid = Guid.NewGuid(), ComputerName = "remote" };
                // The connection is made over remoting to the server process, with this Client
                // registered as its callback.
                Assert.True( RemotingClient.ServerManager.ConnectionManager.Connect( info, client ) );

                // Selecting for a connected GUID answers true and sends SelectPatientEvent to that
                // client with the patient id in Param4. TryTake waits up to 10000 ms.
                Assert.True( (bool)Call( http, HttpMethod.Put, id + "/select?connectionGuid=" + info.ConnectionGuid ) );
                NotifyEventArgs selected;
                Assert.True( client.Events.TryTake( out selected, 10000 ) );
                Assert.Equal( NoahServerCore.ConnectionManager.SelectPatientEvent, selected.EventType );
                Assert.Equal( id.ToString(), selected.Param4 );
                // A GUID that is not connected gets false.
                Assert.False( (bool)Call( http, HttpMethod.Put, id + "/select?connectionGuid=" + Guid.NewGuid() ) );

                // signal-updated sends PatientUpdatedEvent with Param4 set to id and cookie joined
                // by a semicolon; for example, patient 12 gives "12;77".
                Assert.True( (bool)Call( http, HttpMethod.Post, id + "/signal-updated?cookie=77" ) );
                NotifyEventArgs updated;
                Assert.True( client.Events.TryTake( out updated, 10000 ) );
                Assert.Equal( NoahServerCore.NotificationManager.PatientUpdatedEvent, updated.EventType );
                Assert.Equal( id + ";77", updated.Param4 );
                // Disconnect must find the connection and answer true.
                Assert.True( RemotingClient.ServerManager.ConnectionManager.Disconnect( info.ConnectionGuid ) );
            } );
        }

        /// <summary>
        /// A patient id that names no patient and a body that holds no model: the route's own 400
        /// with the model error, or the exception filter's 400 with the exception.
        /// </summary>
        [Fact]
        public void APatientIdThatDoesNotExistAndABadBody()
        {
            Run( http =>
            {
                // A missing patient gives a 400 with the route's error. The select route puts the
                // unknown id, 999, in Error.Model, while sessions of a missing patient is just an
                // empty array.
                Assert.Equal( "No patient has this id.", (string)Call( http, HttpMethod.Get, "999", expected: HttpStatusCode.BadRequest )["Error"]["Message"] );
                Assert.Equal( 999, (int)Call( http, HttpMethod.Put, "999/select?connectionGuid=" + Guid.NewGuid(), expected: HttpStatusCode.BadRequest )["Error"]["Model"] );
                Assert.Equal( "No patient has this id.", (string)Call( http, HttpMethod.Get, "byguid/" + Guid.NewGuid(), expected: HttpStatusCode.BadRequest )["Error"]["Message"] );
                Assert.Empty( Call( http, HttpMethod.Get, "999/sessions" ) );

                // A body that is not JSON gets the route's own model error.
                Assert.Equal( "The body holds no patient.", (string)Call( http, HttpMethod.Post, "", "{bad", HttpStatusCode.BadRequest )["Error"]["Message"] );
                // The body names Data instead of SetupData, and the body error is what is
                // reported, even though 999 names no patient.
                Assert.Equal( "The body holds no setup data.", (string)Call( http, HttpMethod.Put, "999/setup?moduleId=301", "{\"Data\":\"AQID\"}", HttpStatusCode.BadRequest )["Error"]["Message"] );
                // Empty content reaches the route as a null argument. The exception filter then
                // answers with the exception type at the top level, with no Error wrapper.
                Assert.Equal( "System.ArgumentNullException", (string)Call( http, HttpMethod.Put, "999/identification", null, HttpStatusCode.BadRequest )["Type"] );
                // The string is valid JSON, but its content is not, so parsing the content throws
                // through the exception filter.
                Assert.Equal( "Newtonsoft.Json.JsonReaderException", (string)Call( http, HttpMethod.Post, "999/sessions?connectionGuid=" + Guid.NewGuid(), "\"not json\"", HttpStatusCode.BadRequest )["Type"] );
            } );
        }
    }
}
