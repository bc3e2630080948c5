/*
 * Tests the api/server routes against the server held by ServerFixture, whose HttpClient and
 * directory every test of the class shares. Send builds the request with a JSON body or empty
 * content and drops the content for GET. Json requires 200 and parses the reply, and Get adds the
 * api/server/ prefix. The tests cover the global-objects storage and its replacement, connecting
 * and pinging clients, the server lock, licence state without a licence server, and the root
 * certificate's public key compared with what openssl reads.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using NoahGlobalObjects;
using NoahServerLib;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NoahServerService.Tests
{
    /// <summary>
    /// The api/server routes that rest on the server core's managers, over HTTP on the loopback.
    /// </summary>
    public class ServerCoreRoutesTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture fixture;

        public ServerCoreRoutesTests( ServerFixture fixture )
        {
            this.fixture = fixture;
        }

        HttpResponseMessage Send( HttpMethod method, string route, string json = null )
        {
            // Content is always set first and then removed for GET, so GET requests go without a
            // body.
            var request = new HttpRequestMessage( method, route )
            {
                Content = json != null ? new StringContent( json, Encoding.UTF8, "application/json" ) : new ByteArrayContent( new byte[0] )
            };
            if( method == HttpMethod.Get )
                request.Content = null;
            // Blocks on the send; the caller owns and disposes the response.
            return fixture.Client.SendAsync( request ).Result;
        }

        JToken Json( HttpMethod method, string route, string json = null )
        {
            using( HttpResponseMessage response = Send( method, route, json ) )
            {
                Assert.Equal( HttpStatusCode.OK, response.StatusCode );
                return JToken.Parse( response.Content.ReadAsStringAsync().Result );
            }
        }

        JToken Get( string route )
        {
            return Json( HttpMethod.Get, "api/server/" + route );
        }

        [Fact]
        public void GlobalObjectsFromTheStorageAndItsUpdate()
        {
            // The start-up values here are version 1, action category 1, three module categories,
            // three protocols, and data type 15 with its three formats.
            Assert.Equal( "OK", (string)Get( "startup-result" ) );
            Assert.Equal( 1, (int)Get( "globob-version" ) );
            Assert.Equal( "Audiometric", (string)Get( "action-categories" ).Single( c => (int)c["Code"] == 1 )["Name"] );
            Assert.Equal( 3, Get( "module-categories" ).Count() );
            Assert.Equal( 3, Get( "protocols" ).Count() );
            Assert.Equal( new short[] { 100, 500, 501 }, Get( "data-types" ).Single( d => (int)d["Code"] == 15 )["Formats"].ToObject<short[]>() );

            // The replacement storage has version 2, a single protocol and no action categories.
            // The server core's writer saves it into the fixture directory, and the file goes to
            // the route as base64 inside a JSON string.
            var globalObjects = new NoahGlobalObjects.NoahGlobalObjects { Version = 2 };
            globalObjects.Protocols.Add( new Protocol { Code = 9, Name = "Bluetooth" } );
            string newStorage = Path.Combine( fixture.Dir, "new.stg" );
            NoahServerCore.GlobalObjectsStorageWriter.Write( newStorage, globalObjects );
            Assert.True( (bool)Json( HttpMethod.Post, "api/server/update-global-objects-storage", "\"" + Convert.ToBase64String( File.ReadAllBytes( newStorage ) ) + "\"" ) );

            // Every read now reflects the new storage; action categories are empty because the new
            // objects had none.
            Assert.Equal( 2, (int)Get( "globob-version" ) );
            Assert.Equal( "Bluetooth", (string)Get( "protocols" ).Single()["Name"] );
            Assert.Empty( Get( "action-categories" ) );

            // A file that is not a storage file is refused, and the storage stays.
            using( HttpResponseMessage response = Send( HttpMethod.Post, "api/server/update-global-objects-storage", "\"" + Convert.ToBase64String( Encoding.ASCII.GetBytes( "no storage" ) ) + "\"" ) )
                Assert.Equal( HttpStatusCode.BadRequest, response.StatusCode );
            // The refused upload leaves the version at 2.
            Assert.Equal( 2, (int)Get( "globob-version" ) );
        }

        [Fact]
        public void ConnectPingDisconnect()
        {
            Guid connectionGuid = Guid.NewGuid();
            // The connection GUID is appended last, so each call can add its own.
            string connect = "api/server/connect?clientIP=127.0.0.1&computerName=pc1&userId=3&userName=ann&enableUserLimit=false&remoteProcessId=42&clientVersion=4.15&connectionGuid=";

            Assert.True( (bool)Json( HttpMethod.Put, connect + connectionGuid ) );
            Assert.True( (bool)Json( HttpMethod.Put, "api/server/ping?connectionGuid=" + connectionGuid ) );
            // Expects exactly one connected client, this one.
            Assert.Equal( 1, (int)Get( "connected-clients/count" ) );
            JToken client = Get( "connected-clients" ).Single();
            Assert.Equal( "pc1", (string)client["ComputerName"] );
            Assert.Equal( "ann", (string)client["UserName"] );

            // The disconnect of the caller's address ends its connection.
            Assert.True( (bool)Json( HttpMethod.Put, "api/server/disconnect" ) );
            Assert.Equal( 0, (int)Get( "connected-clients/count" ) );
            // A ping for an ended connection answers false rather than failing.
            Assert.False( (bool)Json( HttpMethod.Put, "api/server/ping?connectionGuid=" + connectionGuid ) );
        }

        [Fact]
        public void ConnectWithABadConnectionGuidIsRefused()
        {
            // Guid.Empty is refused with an ArgumentException, which becomes a 400 with the
            // exception type, and no client is left connected.
            using( HttpResponseMessage response = Send( HttpMethod.Put, "api/server/connect?clientIP=127.0.0.1&computerName=pc1&userId=3&userName=ann&enableUserLimit=false&remoteProcessId=42&clientVersion=4.15&connectionGuid=" + Guid.Empty ) )
            {
                Assert.Equal( HttpStatusCode.BadRequest, response.StatusCode );
                Assert.Equal( "System.ArgumentException", (string)JToken.Parse( response.Content.ReadAsStringAsync().Result )["Type"] );
            }
            Assert.Equal( 0, (int)Get( "connected-clients/count" ) );
        }

        [Fact]
        public void LockedGetAndPost()
        {
            // The lock reason is sent as a JSON string body.
            Assert.True( (bool)Json( HttpMethod.Post, "api/server/locked?locked=true", "\"backup\"" ) );
            JToken state = Get( "locked" );
            Assert.True( (bool)state["Locked"] );
            Assert.Equal( "backup", (string)state["LockReason"] );

            // Unlocking with an empty reason reads back with LockReason null.
            Assert.True( (bool)Json( HttpMethod.Post, "api/server/locked?locked=false", "\"\"" ) );
            state = Get( "locked" );
            Assert.False( (bool)state["Locked"] );
            Assert.Equal( JTokenType.Null, state["LockReason"].Type );
        }

        [Fact]
        public void LicenceIsRefusedWithoutALicenceServer()
        {
            // With no licence server, the info shows not licensed, status -1 and no expiry date,
            // and obtain-license answers false without changing that.
            JToken info = Get( "license-info" );
            Assert.False( (bool)info["IsLicensed"] );
            Assert.Equal( -1, (int)info["Status"] );
            Assert.Equal( JTokenType.Null, info["ExpireDate"].Type );

            Assert.False( (bool)Json( HttpMethod.Post, "api/server/obtain-license" ) );
            Assert.False( (bool)Get( "license-info" )["IsLicensed"] );
        }

        [Fact]
        public void RootCertificatePublicKey()
        {
            string certificate = Path.Combine( fixture.Dir, PrivateCAFiles.RootFilename );
            // Makes a self-signed 2048-bit RSA root, with an unencrypted key and one day's
            // validity, written as DER under PrivateCAFiles.RootFilename in the fixture directory.
            Run( "req -x509 -newkey rsa:2048 -nodes -subj /CN=TestRoot -days 1 -keyout " + Path.Combine( fixture.Dir, "root.key" ) + " -outform DER -out " + certificate );
            // The key as openssl reads it: a SubjectPublicKeyInfo, which ends with the RSA key.
            string pem = Run( "x509 -inform DER -in " + certificate + " -pubkey -noout" );
            // Drops the PEM header and footer lines and joins the base64 lines before decoding to
            // DER.
            byte[] subjectPublicKeyInfo = Convert.FromBase64String( string.Concat( pem.Split( '\n' ).Where( line => !line.StartsWith( "-----" ) ) ) );

            byte[] publicKey = Convert.FromBase64String( (string)Get( "root-certificate-public-key" ) );

            // The key must be longer than a 2048-bit modulus, whose length is 256 bytes, and equal
            // the tail of the SubjectPublicKeyInfo. For a 2048-bit key these are typically 270 and
            // 294 bytes, so the first 24 bytes are skipped.
            Assert.True( publicKey.Length > 256 );
            Assert.Equal( publicKey, subjectPublicKeyInfo.Skip( subjectPublicKeyInfo.Length - publicKey.Length ) );
        }

        static string Run( string arguments )
        {
            // Reads all of standard output before waiting for exit, then requires exit code 0.
            using( Process openssl = Process.Start( new ProcessStartInfo( "openssl", arguments ) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } ) )
            {
                string output = openssl.StandardOutput.ReadToEnd();
                openssl.WaitForExit();
                Assert.Equal( 0, openssl.ExitCode );
                return output;
            }
        }
    }
}
