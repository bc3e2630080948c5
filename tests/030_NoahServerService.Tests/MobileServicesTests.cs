/*
 * Runs the console server in a separate process, with a mobile config file written into its
 * directory and its provisioning address pointed at a TestProvisioning instance. The tests then
 * watch that instance's remote-host list and queues to see the internet service start and stop.
 * One test toggles the service through services-states and restart-services, waiting for queues to
 * disappear and appear. The other sends brokered messages to the host's queue and reads the
 * answers from a reply queue it creates. xUnit makes a new class instance for each test, so each
 * test gets its own TestProvisioning, disposed afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using DiagnosticsDefinitions;
using Microsoft.ServiceBus;
using Microsoft.ServiceBus.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NoahDataObjects;
using NoahServerCore.Mobile;
using NoahServerCore.Tests;
using Privevex.Utility;
using Xunit;

namespace NoahServerService.Tests
{
    /// <summary>
    /// The console server with its mobile services: the relay host in its child domain, its queue
    /// at the Service Bus stand-in, its keys from TestProvisioning (what 006's provisioning will
    /// answer).
    /// </summary>
    public class MobileServicesTests : IDisposable
    {
        /// <summary>
        /// A new instance is created per test and disposed by Dispose below when that test ends.
        /// </summary>
        readonly TestProvisioning cloud = new TestProvisioning();

        public void Dispose()
        {
            cloud.Dispose();
        }

        /// <summary>
        /// Before start-up, the directory callback writes a MobileCnf carrying the given flag as
        /// XML under the mobile config key's file name. The trailing arguments pair settings with
        /// values: the provisioning address, and 500 for the mobile service's restart retry time.
        /// </summary>
        void RunServer( bool runInternetService, Action<ushort> test )
        {
            ServerFixture.RunConsoleServer( ( server, port ) => test( port ),
                dir => File.WriteAllText( Path.Combine( dir, SettingsCollection.MobileCnf_Key ), new MobileCnf { RunInternetService = runInternetService }.SaveAsXmlText0() ),
                MobileServicesHost.PROVISIONINGSERVICEADDRESS, cloud.Address, SettingsCollection.RESTARTMOBILESERVICERETRYTIME, 500 );
        }

        /// <summary>
        /// Returns true once the nth remote host has registered and the cloud holds its queue. The
        /// lock keeps the count check and the index read on the same state of the list.
        /// </summary>
        bool QueueOfHost( int n )
        {
            lock( cloud.RemoteHosts )
                return cloud.RemoteHosts.Count > n && cloud.HasQueue( cloud.QueueOf( cloud.RemoteHosts[n] ) );
        }

        /// <summary>
        /// Any non-success status fails the test, with the response as the message. An empty body
        /// returns null, so routes that answer with nothing still pass.
        /// </summary>
        static JToken Call( ushort port, HttpMethod method, string route )
        {
            using( var client = new HttpClient() )
            using( HttpResponseMessage response = client.SendAsync( new HttpRequestMessage( method, "http://localhost:" + port + "/api/noah-mobile/" + route ) ).Result )
            {
                Assert.True( response.IsSuccessStatusCode, response.ToString() );
                string text = response.Content.ReadAsStringAsync().Result;
                return text.Length == 0 ? null : JToken.Parse( text );
            }
        }

        /// <summary>
        /// Started with the internet service on, the server sets up its queue; restart-services
        /// stops it when the states say so and starts it again (a new queue), the states read back.
        /// </summary>
        [Fact]
        public void TheServerStartsItsMobileServicesAsTheStatesSay()
        {
            RunServer( true, port =>
            {
                // Host 0 is the registration made at start-up, since the config turned the
                // internet service on.
                Assert.True( TestProvisioning.WaitFor( () => QueueOfHost( 0 ) ) );

                // Storing false only changes the saved state; the restart that follows applies it,
                // restarting only the internet service.
                Call( port, HttpMethod.Put, "services-states?runInternetService=false" );
                Call( port, HttpMethod.Post, "restart-services?internetService=true&localService=false" );
                // Host 0's queue disappears once the service stops.
                Assert.True( TestProvisioning.WaitFor( () => !cloud.HasQueue( cloud.QueueOf( cloud.RemoteHosts[0] ) ) ) );
                Assert.False( (bool)Call( port, HttpMethod.Get, "services-states" )["RunInternetService"] );

                Call( port, HttpMethod.Put, "services-states?runInternetService=true" );
                Call( port, HttpMethod.Post, "restart-services?internetService=true&localService=false" );
                // Starting again registers a new remote host at index 1 with its own queue, rather
                // than reusing host 0's.
                Assert.True( TestProvisioning.WaitFor( () => QueueOfHost( 1 ) ) );
                Assert.True( (bool)Call( port, HttpMethod.Get, "services-states" )["RunInternetService"] );
            } );
        }

        /// <summary>
        /// A request through the server's queue reaches the server's data manager (none here) or
        /// its own data, and the diagnostics' probes say so.
        /// </summary>
        [Fact]
        public void TheServersRelayHostAnswersThroughTheServersData()
        {
            RunServer( true, port =>
            {
                Assert.True( TestProvisioning.WaitFor( () => QueueOfHost( 0 ) ) );
                Guid remoteHost = cloud.RemoteHosts[0];
                // The reply queue "answers" is created in the same namespace; each request names
                // it in ReplyTo.
                var ns = new Uri( "sb://" + cloud.ServiceBusNamespace + "/" );
                new NamespaceManager( ns, null ).CreateQueue( new QueueDescription( "answers" ) );
                MessagingFactory client = MessagingFactory.Create( ns, null );

                // The body is the JSON argument array, the label marks a member call, and the
                // member name travels in a property.
                var request = new BrokeredMessage( "[3]" ) { Label = MobileServicesHost.InvokeLabel, ReplyTo = "answers" };
                request.Properties[MobileServicesHost.RemoteHostIdProperty] = remoteHost.ToString();
                request.Properties[MobileServicesHost.MemberProperty] = "GetUserAsync";
                client.CreateQueueClient( cloud.QueueOf( remoteHost ) ).Send( request );
                // Receive waits up to 15 seconds, and the answer's CorrelationId must equal the
                // request's MessageId.
                BrokeredMessage answer = client.CreateQueueClient( "answers" ).Receive( TimeSpan.FromSeconds( 15 ) );
                Assert.Equal( request.MessageId, answer.CorrelationId );
                // GetUserAsync needs a data manager, which this server lacks, so the answer
                // carries this error property.
                Assert.Equal( "The server has no data manager.", answer.Properties[MobileServicesHost.ErrorProperty] );

                // the server's own data answers without a data manager
                var named = new BrokeredMessage( "[\"clinic\"]" ) { Label = MobileServicesHost.InvokeLabel, ReplyTo = "answers" };
                named.Properties[MobileServicesHost.RemoteHostIdProperty] = remoteHost.ToString();
                // With ServerDataManagerMember as a prefix, the call is served from the server's
                // own data, which answers "true" for the name "clinic".
                named.Properties[MobileServicesHost.MemberProperty] = MobileServicesHost.ServerDataManagerMember + "IsHostNameAvailable";
                client.CreateQueueClient( cloud.QueueOf( remoteHost ) ).Send( named );
                Assert.Equal( "true", client.CreateQueueClient( "answers" ).Receive( TimeSpan.FromSeconds( 15 ) ).GetBody<string>() );

                // A diagnostics request has no body, only an id. Its answer's body is a JSON list
                // of HealthInfo.
                var diagnostics = new BrokeredMessage( (object)null ) { Label = MobileServicesHost.DiagnosticsLabel, ReplyTo = "answers" };
                diagnostics.Properties[MobileServicesHost.RemoteHostIdProperty] = remoteHost.ToString();
                diagnostics.Properties[MobileServicesHost.DiagnosticsIdProperty] = Guid.NewGuid().ToString();
                client.CreateQueueClient( cloud.QueueOf( remoteHost ) ).Send( diagnostics );
                var results = JsonConvert.DeserializeObject<List<HealthInfo>>( client.CreateQueueClient( "answers" ).Receive( TimeSpan.FromSeconds( 15 ) ).GetBody<string>() );
                // Exactly three results are expected, in this order, with only the third
                // unhealthy.
                Assert.Equal( new[] { true, true, false }, results.ConvertAll( r => r.IsHealthy ) );
            } );
        }
    }
}
