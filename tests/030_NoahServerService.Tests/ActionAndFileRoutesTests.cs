/*
 * Drives the service's routes for actions, unbound actions, archives, XML validation and files
 * over HTTP, against a running server whose data manager talks to a local cloud API server.
 * CloudServerFixture extends ServerFixture. Its field initializers pick a free port and start the
 * cloud server before the base constructor runs, and that address and secret are passed to the
 * base constructor as setting name and value pairs. It then creates a patient and a session, and
 * every action put uses that session's id. xUnit shares one fixture across all tests of
 * ActionAndFileRoutesTests, so data put by one test stays for the others; the action tests use
 * separate module ids, 401 and 402, so their module counts do not mix.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NoahCloudAppApi;
using NoahDataObjects;
using Privevex.Utility;
using Xunit;

namespace NoahServerService.Tests
{
    /// <summary>
    /// The server with its data manager signed in at the cloud API stand-in on a free loopback
    /// port named in the server's settings, and a patient with a session there.
    /// </summary>
    public class CloudServerFixture : ServerFixture, IDisposable
    {
        /// <summary>
        /// The client is registered with this secret, and the same value is given as the server's
        /// local authorize key, so the data manager's sign-in succeeds.
        /// </summary>
        const string Secret = "server-secret";
        /// <summary>
        /// Static, so it is set before any instance initializer runs; the same port serves both the
        /// resource address and the authorize address.
        /// </summary>
        static readonly string address = "http://127.0.0.1:" + FreePort();
        /// <summary>
        /// An instance field initializer runs before the base constructor, so the cloud server is
        /// already listening when the server starts and signs in.
        /// </summary>
        public readonly CloudApiServer Cloud = Start();
        public readonly int SessionId;

        public CloudServerFixture() : base( SettingsCollection.RESOURCESERVERBASEADDRESS, address, SettingsCollection.AUTHORIZESERVERBASEADDRESS, address,
            SettingsCollection.LOCALAUTHORIZESERVERKEY, Secret )
        {
            // The running server core's data manager, used directly to create test data without
            // going through the routes.
            var dataManager = NoahServerCore.ServerCore.Current.ServerManager.NoahDataManager;
            Patient patient = dataManager.PutPatientAsync( new Patient { FirstName = "Route", LastName = "Patient" } ).Result;
            var session = new Session { m_intN_PatientID = patient.m_intN_PatientID };
            // PutSession fills in the new session id through the ref argument.
            dataManager.PutSession( ref session );
            SessionId = session.m_intN_SessionID;
        }

        static CloudApiServer Start()
        {
            var cloud = new CloudApiServer();
            cloud.AddClient( "NoahDatabaseCoreCloud", Secret, "server" );
            cloud.Start( address + "/" );
            return cloud;
        }

        /// <summary>
        /// new hides the base Dispose; the server is stopped before the cloud server it signs in
        /// at.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
            Cloud.Dispose();
        }

        /// <summary>
        /// The reply's JSON body after checking its status (null when it has none).
        /// </summary>
        public JToken Call( HttpStatusCode expected, HttpMethod method, string route, object body = null )
        {
            var request = new HttpRequestMessage( method, route );
            if( body != null )
                request.Content = new StringContent( JsonConvert.SerializeObject( body ), Encoding.UTF8, "application/json" );
            using( HttpResponseMessage response = Client.SendAsync( request ).Result )
            {
                string text = response.Content.ReadAsStringAsync().Result;
                // The status and the body go into the failure message, so a wrong status shows the
                // server's error text.
                Assert.True( expected == response.StatusCode, response.StatusCode + " " + text );
                // An empty body gives null, so a caller must not index the result of such a reply.
                return text.Length == 0 ? null : JToken.Parse( text );
            }
        }
    }

    public class ActionAndFileRoutesTests : IClassFixture<CloudServerFixture>
    {
        readonly CloudServerFixture server;

        public ActionAndFileRoutesTests( CloudServerFixture server )
        {
            this.server = server;
        }

        /// <summary>
        /// Every call through this helper expects 200.
        /// </summary>
        JToken Call( HttpMethod method, string route, object body = null )
        {
            return server.Call( HttpStatusCode.OK, method, route, body );
        }

        /// <summary>
        /// Puts an action with data, a fast view and references; answers its id.
        /// </summary>
        int PutAction( int moduleId, params int[] references )
        {
            // The route's id is 0, and the reply is read as the new action's id, a JSON number.
            // ModifyActionRefs is true only when references were given.
            return (int)Call( HttpMethod.Put, "api/actions/0?connectionGuid=" + Guid.NewGuid(), new
            {
                Action = new { SessionID = server.SessionId, ModuleID = moduleId, DataType = 3, DataFmtStd = 500, Description = "tone", ActionDate = DateTime.Now },
                PublicData = new byte[] { 1, 2 },
                PrivateData = new byte[] { 3 },
                ModifyFastView = true,
                FastView = new { Format = 3, Data = new byte[] { 8, 9 } },
                ModifyActionRefs = references.Length > 0,
                ActionReferences = references
            } );
        }

        [Fact]
        public void AnActionIsPutReadWithItsDataFastViewAndReferencesAndDeleted()
        {
            // The second action references the first, and both belong to module 401.
            int first = PutAction( 401 );
            int second = PutAction( 401, first );

            JToken action = Call( HttpMethod.Get, "api/actions/" + second );
            Assert.Equal( server.SessionId, (int)action["SessionID"] );
            Assert.Equal( "tone", (string)action["Description"] );
            JToken data = Call( HttpMethod.Get, "api/actions/" + second + "/data" );
            Assert.Equal( new byte[] { 1, 2 }, data["PublicData"].ToObject<byte[]>() );
            Assert.Equal( new byte[] { 3 }, data["PrivateData"].ToObject<byte[]>() );
            JToken fastView = Call( HttpMethod.Get, "api/actions/" + second + "/fast-view" );
            Assert.Equal( 3, (int)fastView["Format"] );
            Assert.Equal( new byte[] { 8, 9 }, fastView["Data"].ToObject<byte[]>() );
            Assert.Equal( new[] { first }, Call( HttpMethod.Get, "api/actions/" + second + "/references" ).ToObject<int[]>() );

            // Two actions in module 401, counted before any delete.
            Assert.Equal( 2, (int)Call( HttpMethod.Get, "api/actions/modules/401/count" ) );
            Assert.Equal( new[] { first, second }, Call( HttpMethod.Get, "api/actions/modules/401" ).Select( a => (int)a["ActionID"] ).OrderBy( i => i ) );

            // Replacing the first action's references with the second's id and then deleting them
            // leaves an empty list, not an error.
            Assert.True( (bool)Call( HttpMethod.Put, "api/actions/" + first + "/references?cookie=1", new[] { second } ) );
            Assert.Equal( new[] { second }, Call( HttpMethod.Get, "api/actions/" + first + "/references" ).ToObject<int[]>() );
            Assert.True( (bool)Call( HttpMethod.Delete, "api/actions/" + first + "/references?cookie=1&connectionGuid=" + Guid.NewGuid() ) );
            Assert.Empty( Call( HttpMethod.Get, "api/actions/" + first + "/references" ) );

            Assert.True( (bool)Call( HttpMethod.Delete, "api/actions/" + second + "/fast-view" ) );
            // The body is the JSON literal null, not an empty body; for an empty body Call would
            // return null and reading .Type would fail.
            Assert.Equal( JTokenType.Null, Call( HttpMethod.Get, "api/actions/" + second + "/fast-view" ).Type );
            // Deleting the second action leaves the first, so the module count drops from 2 to 1.
            Assert.True( (bool)Call( HttpMethod.Delete, "api/actions/" + second + "?cookie=1&dataTypeCode=3&connectionGuid=" + Guid.NewGuid() ) );
            Assert.Equal( 1, (int)Call( HttpMethod.Get, "api/actions/modules/401/count" ) );
        }

        [Fact]
        public void AnUnboundActionIsPutListedReadWithItsDataAndReferencesAndDeleted()
        {
            DateTime before = DateTime.Now.AddMinutes( -1 );
            // An unbound put answers its id as a JSON string, so the reply is parsed, unlike
            // PutAction's numeric reply.
            int id = int.Parse( (string)Call( HttpMethod.Put, "api/actions/unbound-actions/0?cookie=1", new { PublicData = new byte[] { 5 }, PrivateData = new byte[] { 6, 7 } } ) );
            int other = int.Parse( (string)Call( HttpMethod.Put, "api/actions/unbound-actions/0?cookie=1", new { PublicData = new byte[] { 1 } } ) );

            // The window runs from a minute before the puts to a minute after; the "s" format
            // writes each bound as yyyy-MM-ddTHH:mm:ss.
            string range = "startDate=" + before.ToString( "s" ) + "&endDate=" + DateTime.Now.AddMinutes( 1 ).ToString( "s" );
            // The ids route does not fix an order, so the ids are sorted before comparing.
            Assert.Equal( new[] { id, other }, Call( HttpMethod.Get, "api/actions/unbound-actions/ids?" + range ).ToObject<int[]>().OrderBy( i => i ) );
            Assert.Equal( id, (int)Call( HttpMethod.Get, "api/actions/unbound-actions/" + id )["ActionID"] );
            // Actions asked for with repeated actionIds come back in the order of the query:
            // other, then id.
            Assert.Equal( new[] { other, id }, Call( HttpMethod.Get, "api/actions/unbound-actions?actionIds=" + other + "&actionIds=" + id ).Select( a => (int)a["ActionID"] ) );
            JToken data = Call( HttpMethod.Get, "api/actions/unbound-actions/" + id + "/data" );
            Assert.Equal( new byte[] { 5 }, data["PublicData"].ToObject<byte[]>() );
            Assert.Equal( new byte[] { 6, 7 }, data["PrivateData"].ToObject<byte[]>() );

            Assert.True( (bool)Call( HttpMethod.Put, "api/actions/unbound-actions/" + id + "/references?cookie=1", new[] { other } ) );
            Assert.Equal( new[] { other }, Call( HttpMethod.Get, "api/actions/unbound-actions/" + id + "/references" ).ToObject<int[]>() );
            Assert.True( (bool)Call( HttpMethod.Delete, "api/actions/unbound-actions/" + id + "/references?cookie=1" ) );
            Assert.Empty( Call( HttpMethod.Get, "api/actions/unbound-actions/" + id + "/references" ) );

            Assert.True( (bool)Call( HttpMethod.Delete, "api/actions/unbound-actions/" + other + "?cookie=1&dataTypeCode=3" ) );
            // After other is deleted, only id remains in the window.
            Assert.Equal( new[] { id }, Call( HttpMethod.Get, "api/actions/unbound-actions/ids?" + range ).ToObject<int[]>() );
        }

        [Fact]
        public void ActionsAndUnboundActionsAreArchivedAsTheyWereListedCountedAndTheirArchivesDeleted()
        {
            int id = PutAction( 402 );
            // Each archive call keeps a copy of the action as it is at that moment; between the
            // two calls its description changes from tone to changed.
            Assert.True( (bool)Call( HttpMethod.Post, "api/actions/" + id + "/archive" ) );
            // The update's reply is not checked, but Call still requires 200.
            Call( HttpMethod.Put, "api/actions/" + id + "?connectionGuid=" + Guid.NewGuid(), new { Action = new { SessionID = server.SessionId, ModuleID = 402, DataType = 3, DataFmtStd = 500, Description = "changed" } } );
            Assert.True( (bool)Call( HttpMethod.Post, "api/actions/" + id + "/archive" ) );

            JToken archived = Call( HttpMethod.Get, "api/actions/" + id + "/archived" );
            Assert.Equal( new[] { "tone", "changed" }, archived.Select( a => (string)a["Description"] ) );
            // Archived copies get ids of their own, not the live action's id.
            Assert.DoesNotContain( id, archived.Select( a => (int)a["ActionID"] ) );
            Assert.Equal( 2, (int)Call( HttpMethod.Get, "api/actions/" + id + "/archived/count?selectUnBoundActionArchive=false" ) );
            // Two archives exist, yet the live action still counts once in module 402.
            Assert.Equal( 1, (int)Call( HttpMethod.Get, "api/actions/modules/402/count" ) );
            Assert.True( (bool)Call( HttpMethod.Delete, "api/actions/" + id + "/archived?cookie=1" ) );
            // Deleting the archives takes the count to 0 and leaves the live action.
            Assert.Equal( 0, (int)Call( HttpMethod.Get, "api/actions/" + id + "/archived/count?selectUnBoundActionArchive=false" ) );

            int unbound = int.Parse( (string)Call( HttpMethod.Put, "api/actions/unbound-actions/0?cookie=1", new { PublicData = new byte[] { 5 } } ) );
            Assert.True( (bool)Call( HttpMethod.Post, "api/actions/unbound-actions/" + unbound + "/archive" ) );
            Assert.NotEqual( unbound, (int)Call( HttpMethod.Get, "api/actions/unbound-actions/" + unbound + "/archived" ).Single()["ActionID"] );
            // The count for unbound archives uses the actions path with
            // selectUnBoundActionArchive=true.
            Assert.Equal( 1, (int)Call( HttpMethod.Get, "api/actions/" + unbound + "/archived/count?selectUnBoundActionArchive=true" ) );
            Assert.True( (bool)Call( HttpMethod.Delete, "api/actions/unbound-actions/" + unbound + "/archived?cookie=1" ) );
            Assert.Empty( Call( HttpMethod.Get, "api/actions/unbound-actions/" + unbound + "/archived" ) );
            Assert.True( (bool)Call( HttpMethod.Delete, "api/actions/unbound-actions/" + unbound + "?cookie=1&dataTypeCode=3" ) );
        }

        [Fact]
        public void XmlIsValidatedAgainstTheSchemaFileOfItsDataTypeAndFormat()
        {
            // Schema files sit in a folder under the server's directory and are named by data type
            // code and format, for example 4_500.xsd for data type 4, format 500.
            string folder = Path.Combine( server.Dir, NoahServerCore.NoahServerSideManager.SchemaFolderName );
            Directory.CreateDirectory( folder );
            File.WriteAllText( Path.Combine( folder, "1_502.xsd" ), Schema( "Audiogram", "Curve" ) );
            File.WriteAllText( Path.Combine( folder, "4_500.xsd" ), Schema( "Impedance", "Tympanogram" ) );

            // The XML goes as a JSON string body. Tympanogram is typed xs:int, so 1 passes, while
            // x fails with at least one error.
            JToken valid = Call( HttpMethod.Post, "api/actions/validate-xml-format?dataTypeCode=4&dataFmtStd=500", "<Impedance><Tympanogram>1</Tympanogram></Impedance>" );
            Assert.True( (bool)valid["IsValid"] );
            JToken invalid = Call( HttpMethod.Post, "api/actions/validate-xml-format?dataTypeCode=4&dataFmtStd=500", "<Impedance><Tympanogram>x</Tympanogram></Impedance>" );
            Assert.False( (bool)invalid["IsValid"] );
            Assert.NotEmpty( invalid["Errors"] );
            // No 4_501.xsd was written, so format 501 of data type 4 is reported invalid and not
            // as an HTTP error.
            Assert.False( (bool)Call( HttpMethod.Post, "api/actions/validate-xml-format?dataTypeCode=4&dataFmtStd=501", "<Impedance/>" )["IsValid"] );

            // The audiogram route takes no codes in the query. The Audiogram document passes
            // against the schema written as 1_502.xsd, while a wrong root element or an unclosed
            // element is invalid.
            Assert.True( (bool)Call( HttpMethod.Post, "api/actions/validate-xml-audiogram-format", "<Audiogram><Curve>5</Curve></Audiogram>" )["IsValid"] );
            Assert.False( (bool)Call( HttpMethod.Post, "api/actions/validate-xml-audiogram-format", "<Impedance><Tympanogram>1</Tympanogram></Impedance>" )["IsValid"] );
            Assert.False( (bool)Call( HttpMethod.Post, "api/actions/validate-xml-audiogram-format", "<Audiogram><Curve>5</Curve>" )["IsValid"] );
        }

        static string Schema( string root, string child )
        {
            // Builds a schema whose root element holds exactly one child element of type int.
            return "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'><xs:element name='" + root + "'><xs:complexType><xs:sequence>" +
                "<xs:element name='" + child + "' type='xs:int'/></xs:sequence></xs:complexType></xs:element></xs:schema>";
        }

        [Fact]
        public void AFileIsOpenedWrittenReadClosedCopiedMovedAndDeleted()
        {
            string path = Path.Combine( server.Dir, "file.bin" );
            // OpenOrCreate with ReadWrite creates the file; the reply is a handle string that the
            // other file routes take.
            string handle = (string)Call( HttpMethod.Get, "api/files/fileopen?path=" + Uri.EscapeDataString( path ) + "&mode=OpenOrCreate&access=ReadWrite" );
            Assert.True( (bool)Call( HttpMethod.Put, "api/files/filewrite?fileHandle=" + handle, new byte[] { 1, 2, 3, 4 } ) );
            Assert.True( (bool)Call( HttpMethod.Put, "api/files/fileclose?fileHandle=" + handle ) );
            // Once the handle is closed, the four written bytes are on disk.
            Assert.Equal( new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes( path ) );

            handle = (string)Call( HttpMethod.Get, "api/files/fileopen?path=" + Uri.EscapeDataString( path ) + "&mode=Open&access=Read" );
            // Reading 3 bytes from the 4-byte file gives 3 bytes, then the remaining 1, so the
            // handle keeps its position between calls.
            Assert.Equal( new byte[] { 1, 2, 3 }, Call( HttpMethod.Get, "api/files/fileread?fileHandle=" + handle + "&count=3" ).ToObject<byte[]>() );
            Assert.Equal( new byte[] { 4 }, Call( HttpMethod.Get, "api/files/fileread?fileHandle=" + handle + "&count=3" ).ToObject<byte[]>() );
            Assert.True( (bool)Call( HttpMethod.Put, "api/files/fileclose?fileHandle=" + handle ) );

            string copy = Path.Combine( server.Dir, "copy.bin" ), moved = Path.Combine( server.Dir, "moved.bin" );
            Assert.True( (bool)Call( HttpMethod.Put, "api/files/filecopy?sourcePath=" + Uri.EscapeDataString( path ) + "&destinationPath=" + Uri.EscapeDataString( copy ) ) );
            // The copy is moved away and the original is deleted, so only moved.bin is left,
            // holding the same four bytes.
            Assert.True( (bool)Call( HttpMethod.Put, "api/files/filemove?sourcePath=" + Uri.EscapeDataString( copy ) + "&destinationPath=" + Uri.EscapeDataString( moved ) ) );
            Assert.True( (bool)Call( HttpMethod.Put, "api/files/filedelete?path=" + Uri.EscapeDataString( path ) ) );
            Assert.False( File.Exists( path ) || File.Exists( copy ) );
            Assert.Equal( new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes( moved ) );
        }

        [Fact]
        public void AHandleThatIsNotOpenAndAFileOpenedForReadingAreRefused()
        {
            // A random guid was never handed out, so read and close both answer 400 with a message
            // saying it is not open.
            string closed = "api/files/fileread?fileHandle=" + Guid.NewGuid() + "&count=1";
            Assert.Contains( "is not open", (string)server.Call( HttpStatusCode.BadRequest, HttpMethod.Get, closed )["Message"] );
            Assert.Contains( "is not open", (string)server.Call( HttpStatusCode.BadRequest, HttpMethod.Put, "api/files/fileclose?fileHandle=" + Guid.NewGuid() )["Message"] );

            string path = Path.Combine( server.Dir, "read-only.bin" );
            File.WriteAllBytes( path, new byte[] { 1 } );
            string handle = (string)Call( HttpMethod.Get, "api/files/fileopen?path=" + Uri.EscapeDataString( path ) + "&mode=Open&access=Read" );
            // Writing through a handle opened with Read access answers 400; the handle stays open
            // and is still closed afterwards.
            server.Call( HttpStatusCode.BadRequest, HttpMethod.Put, "api/files/filewrite?fileHandle=" + handle, new byte[] { 2 } );
            Assert.True( (bool)Call( HttpMethod.Put, "api/files/fileclose?fileHandle=" + handle ) );
            // Opening a missing file with mode Open also answers 400.
            server.Call( HttpStatusCode.BadRequest, HttpMethod.Get, "api/files/fileopen?path=" + Uri.EscapeDataString( path + ".missing" ) + "&mode=Open&access=Read" );
        }
    }
}
