/*
 * Starts the console server process and checks three things. A client in the test process reaches
 * the server's managers over .NET Remoting. An event sent to all clients by an HTTP route arrives
 * through the client's registered callback. The server exits when a line is written to its
 * standard input.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using NoahServerLib;
using Xunit;

namespace NoahServerService.Tests
{
    public class RemotingTests
    {
        class Client : MarshalByRefObject, INoahClient
        {
            /// <summary>
            /// Received is written before Notified is set, so after the wait it holds the delivered
            /// event.
            /// </summary>
            public NotifyEventArgs Received;
            public readonly ManualResetEvent Notified = new ManualResetEvent( false );

            public void Notify( NotifyEventArgs args )
            {
                Received = args;
                Notified.Set();
            }
        }

        /// <summary>
        /// The server in a process of its own: a client here gets its managers over .NET Remoting,
        /// connects with a callback, and gets the event that send-event-to-all sends.
        /// </summary>
        [Fact]
        public void ClientInAnotherProcessGetsTheManagersAndTheEvents()
        {
            ServerFixture.RunConsoleServer( ( server, port ) =>
            {
                IServerManager serverManager = RemotingClient.ServerManager;
                // The global-objects version 1 and a protocol named "Wireless" at index 2 are what
                // the server starts with.
                Assert.Equal( 1, serverManager.GlobalObjectsManager.GlobobVersion );
                Assert.Equal( "Wireless", serverManager.GlobalObjectsManager.Protocols[2].Name );

                var client = new Client();
                var info = new ConnectedClientInfo { ConnectionGuid = Guid.NewGuid(), ComputerName = "remote" };
                Assert.True( serverManager.ConnectionManager.Connect( info, client ) );
                // eventType 5 and param4 go to every connected callback, this client's included.
                using( var http = new HttpClient() )
                using( HttpResponseMessage response = http.PostAsync( "http://localhost:" + port + "/api/server/send-event-to-all?eventType=5&param4=hello", new ByteArrayContent( new byte[0] ) ).Result )
                    Assert.Equal( HttpStatusCode.OK, response.StatusCode );

                // Waits up to 10 seconds for the callback before reading Received.
                Assert.True( client.Notified.WaitOne( 10000 ) );
                Assert.Equal( 5, client.Received.EventType );
                Assert.Equal( "hello", client.Received.Param4 );
                Assert.True( serverManager.ConnectionManager.Disconnect( info.ConnectionGuid ) );

                // A blank line on standard input asks the console server to stop, and it must exit
                // within 20 seconds.
                server.StandardInput.WriteLine();
                Assert.True( server.WaitForExit( 20000 ) );
            } );
        }
    }
}
