/*
 * Tests that start the mobile services host against a TestProvisioning instance, which answers the
 * host's provisioning calls and runs a local Service Bus server, and then send messages to the
 * host's queue. The constructor writes the provisioning address into the settings file in a fresh
 * folder, opens a messaging client on the same namespace and creates the queue "answers" that
 * every request names as ReplyTo. Start waits until a remote host is registered and its queue
 * exists. Ask sends one labelled request and takes the reply that carries the matching correlation
 * id. Dispose stops the host before the provisioning server and the folder go away.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CoreUtil;
using DiagnosticsDefinitions;
using Microsoft.ServiceBus;
using Microsoft.ServiceBus.Messaging;
using Newtonsoft.Json;
using NoahServerCore.Mobile;
using Privevex.Utility;
using Xunit;

namespace NoahServerCore.Tests
{
    /// <summary>
    /// The relay host started as the local host's child domain starts it, against the Service Bus
    /// stand-in and the provisioning answer of TestProvisioning; a client of its queue as the
    /// cloud side would send.
    /// </summary>
    public class MobileServicesHostTests : IDisposable
    {
        /// <summary>
        /// false keeps the shipped storage file out of the folder; the host needs only the settings
        /// file written in the constructor.
        /// </summary>
        readonly StorageFolder folder = new StorageFolder( false );
        readonly TestProvisioning cloud = new TestProvisioning();
        readonly MobileServicesHost host;
        readonly MessagingFactory client;
        /// <summary>
        /// Id of the newest registered remote host; Ask stamps it on every request, and one test
        /// overwrites it so that it can send under an id the queue does not belong to.
        /// </summary>
        Guid remoteHost;

        public MobileServicesHostTests()
        {
            // read once, when the host's type is first used
            ServerSettings.Instance.RestartMobileServicesRetryTime = 1000;
            host = new MobileServicesHost();
            var settings = new SettingsCollection();
            settings.Write( MobileServicesHost.PROVISIONINGSERVICEADDRESS, cloud.Address );
            // The file is saved under the server's settings file name in the folder that
            // StorageFolder made the current directory.
            settings.Save( Path.Combine( folder.Dir, SettingsCollection.SERVER_9_100_SETTINGS_FILENAME ) );
            // No token provider is passed to the local Service Bus server.
            client = MessagingFactory.Create( new Uri( "sb://" + cloud.ServiceBusNamespace + "/" ), null );
            // The reply queue has to exist before any request names it in ReplyTo.
            new NamespaceManager( new Uri( "sb://" + cloud.ServiceBusNamespace + "/" ), null ).CreateQueue( new QueueDescription( "answers" ) );
        }

        public void Dispose()
        {
            host.Dispose();
            cloud.Dispose();
            folder.Dispose();
        }

        void Start()
        {
            host.StartNoahMobileServices();
            // The host counts as running once a remote host is registered and the queue of the
            // newest one exists; WaitFor gives it up to 15 seconds.
            Assert.True( TestProvisioning.WaitFor( () => cloud.RemoteHosts.Count > 0 && cloud.HasQueue( cloud.QueueOf( cloud.RemoteHosts[cloud.RemoteHosts.Count - 1] ) ) ) );
            // The newest entry is taken because a restart registers another remote host.
            remoteHost = cloud.RemoteHosts[cloud.RemoteHosts.Count - 1];
        }

        /// <summary>
        /// Sends a request to the host's queue; its answer from the queue "answers".
        /// </summary>
        BrokeredMessage Ask( string label, string property, string value, string body = null )
        {
            var request = new BrokeredMessage( body ) { Label = label, ReplyTo = "answers" };
            // Every request carries the remote host id; a request whose id differs from the
            // queue's own gets no answer, as ACallNeedsAConnectedUserOfThisRemoteHost shows.
            request.Properties[MobileServicesHost.RemoteHostIdProperty] = remoteHost.ToString();
            if( property != null )
                request.Properties[property] = value;
            client.CreateQueueClient( cloud.QueueOf( remoteHost ) ).Send( request );
            // Receive waits up to 15 seconds. A null answer fails the test, and the correlation id
            // must equal the request's message id so that no other reply is taken for this one.
            BrokeredMessage answer = client.CreateQueueClient( "answers" ).Receive( TimeSpan.FromSeconds( 15 ) );
            Assert.NotNull( answer );
            Assert.Equal( request.MessageId, answer.CorrelationId );
            return answer;
        }

        [Fact]
        public void TheHostTakesAMessageFromItsQueueAndAnswersIt()
        {
            Start();
            // Only the connect's correlation id is checked.
            Ask( MobileServicesHost.ConnectLabel, null, null );
            BrokeredMessage answer = Ask( MobileServicesHost.InvokeLabel, MobileServicesHost.MemberProperty, "GetUserAsync", "[3]" );
            // The member is invoked on the server's data manager, which this server core lacks.
            Assert.Equal( "The server has no data manager.", answer.Properties[MobileServicesHost.ErrorProperty] );
        }

        /// <summary>
        /// With a time to live for the service app user, a call before its connect is refused; a
        /// message for another remote host is left unanswered.
        /// </summary>
        [Fact]
        public void ACallNeedsAConnectedUserOfThisRemoteHost()
        {
            // ServerSettings.Instance is process-wide, so the finally block sets the TTL back to 0
            // for the tests that follow.
            ServerSettings.Instance.ServiceAppUserTTLMinutes = 1;
            try
            {
                Start();
                BrokeredMessage refused = Ask( MobileServicesHost.InvokeLabel, MobileServicesHost.MemberProperty, "GetUserAsync", "[3]" );
                Assert.Equal( "The service app user is not connected.", refused.Properties[MobileServicesHost.ErrorProperty] );
                Ask( MobileServicesHost.ConnectLabel, null, null );
                BrokeredMessage answered = Ask( MobileServicesHost.InvokeLabel, MobileServicesHost.MemberProperty, "GetUserAsync", "[3]" );
                Assert.Equal( "The server has no data manager.", answered.Properties[MobileServicesHost.ErrorProperty] );

                // A new id that provisioning never issued, sent into the queue of the first
                // registered remote host.
                remoteHost = Guid.NewGuid();
                var other = new BrokeredMessage( (object)null ) { Label = MobileServicesHost.ConnectLabel, ReplyTo = "answers" };
                other.Properties[MobileServicesHost.RemoteHostIdProperty] = remoteHost.ToString();
                client.CreateQueueClient( cloud.QueueOf( cloud.RemoteHosts[0] ) ).Send( other );
                // Only two seconds are waited, because no answer is expected at all.
                Assert.Null( client.CreateQueueClient( "answers" ).Receive( TimeSpan.FromSeconds( 2 ) ) );
            }
            finally
            {
                ServerSettings.Instance.ServiceAppUserTTLMinutes = 0;
            }
        }

        [Fact]
        public void TheProbesRunAndTheirResultsReachTheDiagnostics()
        {
            Start();
            // The property's value is a random new id; the answer's body is a JSON list of probe
            // results.
            BrokeredMessage answer = Ask( MobileServicesHost.DiagnosticsLabel, MobileServicesHost.DiagnosticsIdProperty, Guid.NewGuid().ToString() );
            var results = JsonConvert.DeserializeObject<List<HealthInfo>>( answer.GetBody<string>() );
            Assert.Equal( new[] { "MessageQueue", "ProvisioningService", "DataManager" }, results.ConvertAll( r => r.Name ) );
            // The data manager probe is expected to fail because this server core has no data
            // manager, the same cause behind the error in the first test.
            Assert.Equal( new[] { true, true, false }, results.ConvertAll( r => r.IsHealthy ) );
        }

        [Fact]
        public void AfterAQueueErrorTheHostRestartsAfterTheRetryTime()
        {
            Start();
            DateTime failed = DateTime.UtcNow;
            // Deleting the host's queue is the error. The host is then expected to register a
            // second remote host and create that host's queue.
            new NamespaceManager( new Uri( "sb://" + cloud.ServiceBusNamespace + "/" ), null ).DeleteQueue( cloud.QueueOf( remoteHost ) );
            Assert.True( TestProvisioning.WaitFor( () => cloud.RemoteHosts.Count == 2 && cloud.HasQueue( cloud.QueueOf( cloud.RemoteHosts[1] ) ) ) );
            // The restart must come at least RestartMobileServicesRetryTime after the deletion,
            // which the constructor set to 1000 ms.
            Assert.True( DateTime.UtcNow - failed >= TimeSpan.FromMilliseconds( ServerSettings.Instance.RestartMobileServicesRetryTime ) );
        }

        [Fact]
        public void ACleanCloseRemovesTheQueue()
        {
            Start();
            // The test disposes the host itself to close it cleanly; the class's Dispose disposes
            // it a second time.
            host.Dispose();
            Assert.False( cloud.HasQueue( cloud.QueueOf( remoteHost ) ) );
        }
    }
}
