/*
 * Tests that an event the sender cannot deliver is written to a file in the ServiceAppEvents
 * folder of the working directory. That file is then either sent once a topic with that name
 * appears on a local Service Bus server, or deleted when the keep time runs out. Each test gets a
 * free loopback port for the namespace, and only the first test starts the Service Bus server,
 * after the event has already been kept.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using CoreUtil;
using Microsoft.ServiceBus;
using Newtonsoft.Json.Linq;
using NoahServerCore.Mobile;
using NoahServerPublic.Model;
using Xunit;

namespace NoahServerCore.Tests
{
    /// <summary>
    /// Service app events sent to the topic of a Service Bus namespace (the stand-in) that is not
    /// there at first.
    /// </summary>
    public class ServiceAppSenderTests : IDisposable
    {
        readonly StorageFolder folder = new StorageFolder( false );
        /// <summary>
        /// The port is found free, but nothing listens on it until a test starts the server, so the
        /// first send fails.
        /// </summary>
        readonly string ns = "127.0.0.1:" + TestProvisioning.FreePort();
        readonly ServiceBusServer serviceBus = new ServiceBusServer();
        readonly string events;

        public ServiceAppSenderTests()
        {
            // A 200 ms retry on the process-wide settings lets a kept file be retried well within
            // WaitFor's 15 seconds.
            ServerSettings.Instance.TopicErrorRetryTime = 200;
            events = Path.Combine( folder.Dir, "ServiceAppEvents" );
        }

        public void Dispose()
        {
            serviceBus.Dispose();
            folder.Dispose();
        }

        [Fact]
        public void AnEventThatCannotBeSentIsKeptInAFileAndSentWhenTheTopicIsBack()
        {
            // With TopicKeepFilesTime at 0, the file is expected to stay until the topic can be
            // reached.
            ServerSettings.Instance.TopicKeepFilesTime = 0;
            using( var sender = new ServiceAppSender( "clinic", ns, "events", "send", "key" ) )
            {
                sender.SendEvent( new ServiceAppEvent { EventId = Guid.NewGuid(), EventType = "PatientChanged", ModuleId = 7 } );
                Assert.True( TestProvisioning.WaitFor( () => Directory.GetFiles( events ).Length == 1 ) );

                serviceBus.CreateEntity( "events" );
                serviceBus.Start( "http://" + ns + "/" );
                Assert.True( TestProvisioning.WaitFor( () => Directory.GetFiles( events ).Length == 0 ) );
                // The server lists the topic's messages as JSON. The event type becomes the label,
                // and the sender's first constructor argument becomes the RemoteHostName property.
                JArray sent = JArray.Parse( new WebClient().DownloadString( "http://" + ns + "/events/messages" ) );
                Assert.Equal( "PatientChanged", (string)sent.Single()["Label"] );
                Assert.Equal( "clinic", (string)sent.Single()["Properties"]["RemoteHostName"] );
            }
        }

        [Fact]
        public void AKeptFileGoesAfterTheKeepTime()
        {
            ServerSettings.Instance.TopicKeepFilesTime = 500;
            using( var sender = new ServiceAppSender( "clinic", ns, "events", "send", "key" ) )
            {
                sender.SendEvent( new ServiceAppEvent { EventId = Guid.NewGuid(), EventType = "PatientChanged" } );
                Assert.True( TestProvisioning.WaitFor( () => Directory.GetFiles( events ).Length == 1 ) );
                DateTime kept = DateTime.UtcNow;
                Assert.True( TestProvisioning.WaitFor( () => Directory.GetFiles( events ).Length == 0 ) );
                // The check uses 300 ms rather than the full 500, to allow for the time between
                // writing the file and seeing it.
                Assert.True( DateTime.UtcNow - kept >= TimeSpan.FromMilliseconds( 300 ) );
            }
        }
    }
}
