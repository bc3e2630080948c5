using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using NoahCloudAppApi;
using NoahDatabaseCoreCloud;

namespace NoahDatabaseCoreCloud.Tests
{
    /// <summary>
    /// A cloud API stand-in on a free loopback port, with one client the library signs in as.
    /// </summary>
    public sealed class CloudFixture : IDisposable
    {
        internal const string Secret = "bpi-token-1";

        public CloudFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Server = new CloudApiServer();
            Server.AddClient("NoahDatabaseCoreCloud", Secret, "audiologist");
            Server.AddManufacturer(17, "Acme Hearing");
            Server.Start($"http://127.0.0.1:{Port}/");
        }

        public int Port { get; }

        public CloudApiServer Server { get; }

        internal CloudDataManager NewManager(string secret = Secret)
        {
            return new CloudDataManager("http://127.0.0.1", Port, secret, "http://127.0.0.1", Port);
        }

        /// <summary>
        /// The library's public class, signed in as the fixture's client.
        /// </summary>
        internal async Task<NoahDatabaseCoreCloud> ConnectedAsync()
        {
            var core = new NoahDatabaseCoreCloud("http://127.0.0.1", Port, Secret, "http://127.0.0.1", Port);
            await core.ConnectAsync();
            return core;
        }

        /// <summary>
        /// The wrapper the manager uses, signed in the same way, for what the manager only reads.
        /// </summary>
        internal ApiClientWrapper NewWrapper()
        {
            return new ApiClientWrapper($"http://127.0.0.1:{Port}/", true, $"http://127.0.0.1:{Port}/connect/token", "NoahDatabaseCoreCloud", Secret, "noah.cloud.app.api", Guid.Empty);
        }

        public void Dispose() => Server.Dispose();
    }
}
