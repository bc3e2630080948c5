/*
 * Uses one ServerFixture per class, whose host runs in this process, and sends requests to it
 * through the fixture's client. The tests cover call context, server information, an unknown
 * route, the error model of a throwing action, and refusal of a second host. Json requires an OK
 * reply with an application/json body and returns it parsed; Send is used directly where another
 * status is expected.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NoahServerService.Tests
{
    /// <summary>
    /// The REST API of 029 as the host serves it, over HTTP on the loopback.
    /// </summary>
    public class HostTests : IClassFixture<ServerFixture>
    {
        readonly HttpClient client;

        public HostTests( ServerFixture fixture )
        {
            client = fixture.Client;
        }

        HttpResponseMessage Send( HttpMethod method, string route, string json = null )
        {
            var request = new HttpRequestMessage( method, route );
            if( json != null )
                request.Content = new StringContent( json, Encoding.UTF8, "application/json" );
            else if( method == HttpMethod.Put )
                request.Content = new ByteArrayContent( new byte[0] );
            return client.SendAsync( request ).Result;
        }

        JToken Json( HttpMethod method, string route, string json = null )
        {
            using( HttpResponseMessage response = Send( method, route, json ) )
            {
                Assert.Equal( HttpStatusCode.OK, response.StatusCode );
                // Checks the media type only, so a charset on the content type does not matter.
                Assert.Equal( "application/json", response.Content.Headers.ContentType.MediaType );
                return JToken.Parse( response.Content.ReadAsStringAsync().Result );
            }
        }

        [Fact]
        public void CallContextRoutes()
        {
            // The static context answers callers that have put none of their own.
            Assert.True( (bool)Json( HttpMethod.Put, "api/base/put-static-call-context", "\"static context\"" ) );
            // No context of its own has been put yet, so the static one answers.
            Assert.Equal( "static context", (string)Json( HttpMethod.Get, "api/base/call-context" ) );

            // A context of the caller's own, given in the query string, then takes precedence over
            // the static one.
            Assert.True( (bool)Json( HttpMethod.Put, "api/base/call-context?callContext=my%20context" ) );
            Assert.Equal( "my context", (string)Json( HttpMethod.Get, "api/base/call-context" ) );
        }

        [Fact]
        public void ServerRoutes()
        {
            JToken version = Json( HttpMethod.Get, "api/server/version" );
            Assert.False( string.IsNullOrEmpty( (string)version["NoahVersion"] ) );
            Assert.NotEmpty( version["WebAPIVersions"] );

            DateTime serverTime = (DateTime)Json( HttpMethod.Get, "api/server/server-time" );
            // A minute either way of this machine's clock.
            Assert.InRange( serverTime, DateTime.Now.AddMinutes( -1 ), DateTime.Now.AddMinutes( 1 ) );

            // From the server's settings file, and the start time that the host recorded.
            JToken properties = Json( HttpMethod.Get, "api/server/properties" );
            Assert.Equal( Environment.MachineName, (string)properties["MachineName"] );
            Assert.True( (bool)properties["RESTCommunication"] );
            // The reply's time is turned into local time before it is compared with the start time
            // the host recorded.
            Assert.Equal( CoreUtil.ServerSettings.Instance.StartTime, ( (DateTime)properties["StartTime"] ).ToLocalTime() );
            Assert.True( (bool)Json( HttpMethod.Get, "api/server/restcommenabled" ) );
            Assert.Equal( "/opt/noah/db.dll", (string)Json( HttpMethod.Get, "api/server/database-interface-path" ) );

            // The host started the server core.
            Assert.Equal( "Initialized", (string)Json( HttpMethod.Get, "api/server/initialized-state" ) );
        }

        [Fact]
        public void UnknownRouteIsNotFound()
        {
            using( HttpResponseMessage response = Send( HttpMethod.Get, "api/server/no-such-route" ) )
                Assert.Equal( HttpStatusCode.NotFound, response.StatusCode );
        }

        [Fact]
        public void ThrowingActionAnswersWithTheErrorModel()
        {
            // The test controller's action throws an InvalidOperationException. The reply is 400
            // with reason phrase UnhandledException and a JSON error that names the exception's
            // type and message and carries its stack trace.
            using( HttpResponseMessage response = Send( HttpMethod.Get, "api/tests/throw" ) )
            {
                Assert.Equal( HttpStatusCode.BadRequest, response.StatusCode );
                Assert.Equal( "UnhandledException", response.ReasonPhrase );
                JToken error = JToken.Parse( response.Content.ReadAsStringAsync().Result );
                Assert.Equal( "System.InvalidOperationException", (string)error["Type"] );
                Assert.Equal( "thrown by the action", (string)error["Message"] );
                Assert.Contains( "ThrowingController", (string)error["StackTrace"] );
            }
        }

        [Fact]
        public void SecondHostIsRefusedTheMutex()
        {
            // The fixture's host holds the mutex, so a second host throws on construction, and
            // MutexAquired reads false afterwards.
            Assert.Throws<ApplicationException>( () => new ServerHost( IntPtr.Zero ) );
            Assert.False( ServerHost.MutexAquired );

            // The first host goes on serving.
            Assert.Equal( "Initialized", (string)Json( HttpMethod.Get, "api/server/initialized-state" ) );
        }
    }
}
