/*
 * Starts a cloud API server on a free loopback port, stores six configurations with a repeated
 * scope, connects the cloud database to it and expects GetIntegrationNames to answer the remaining
 * scopes, each once.
 */
using System;
using System.Net;
using System.Net.Sockets;
using NoahCloudAppApi;
using Privevex.Noah.BusinessAPI;
using Xunit;

namespace NoahServerCore.Tests
{
    /// <summary>
    /// The server's handler of the business API's requests, over the cloud API stand-in.
    /// </summary>
    public class NoahServerSideManagerTests
    {
        [Fact]
        public void TheIntegrationNamesAreTheOtherScopesOfTheConfigurationEachOnce()
        {
            // Port 0 lets the system pick a free port, which is released before the cloud server
            // binds it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (var cloud = new CloudApiServer())
            {
                cloud.AddClient("NoahDatabaseCoreCloud", "secret", "admin");
                cloud.Start("http://127.0.0.1:" + port + "/");
                string[] scopes = { "config.default", "TOC", "Acme", "SIG", "Acme", "Beta" };
                for (int i = 0; i < scopes.Length; i++)
                    cloud.AddConfiguration("scope" + i, "{\"scope\":\"" + scopes[i] + "\"}");
                var db = new NoahDatabaseCoreCloud.NoahDatabaseCoreCloud("http://127.0.0.1", port, "secret", "http://127.0.0.1", port);
                db.ConnectAsync().Wait();
                var connections = new ConnectionManager();
                var handler = new NoahServerSideManager(db, connections, new NotificationManager(connections));

                object request = new NoahDataWrapper { Command = "GetIntegrationNames" };
                // The command goes in by ref and the answer replaces it: request comes back as a
                // string array.
                handler.HandleNoahDataWrapper(ref request, Guid.Empty);

                // Of the six scopes, config.default, TOC and SIG are left out and the second Acme
                // is dropped, which leaves two.
                Assert.Equal(new[] { "Acme", "Beta" }, (string[])request);
            }
        }
    }
}
