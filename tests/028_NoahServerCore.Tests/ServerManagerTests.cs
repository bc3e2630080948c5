/*
 * Tests of connection bookkeeping, of the license manager without a license and of
 * ServerManagerIF's startup result. Connect, Ping and Disconnect report with booleans, so a second
 * disconnect, or a ping after a disconnect, returns false instead of throwing. Each
 * ServerManagerIF test opens a StorageFolder so that the server starts in a fresh working
 * directory. One test changes the process-wide ServerSettings and restores them in finally.
 */
using System;
using System.Linq;
using NoahServerLib;
using Xunit;

namespace NoahServerCore.Tests
{
    public class ServerManagerTests
    {
        [Fact]
        public void ConnectPingDisconnect()
        {
            var connections = new ConnectionManager();
            Guid connectionGuid = Guid.NewGuid();

            // A null client is accepted when connecting.
            Assert.True( connections.Connect( new ConnectedClientInfo { ConnectionGuid = connectionGuid, ComputerName = "pc1" }, null ) );
            Assert.True( connections.Ping( connectionGuid ) );
            Assert.Equal( "pc1", connections.ConnectedClients.Single().ComputerName );

            Assert.True( connections.Disconnect( connectionGuid ) );
            Assert.False( connections.Ping( connectionGuid ) );
            Assert.False( connections.Disconnect( connectionGuid ) );
            Assert.Empty( connections.ConnectedClients );
        }

        [Fact]
        public void EmptyConnectionGuidIsRefused()
        {
            var connections = new ConnectionManager();

            // An empty connection guid is rejected with ArgumentException, and nothing is added.
            Assert.Throws<ArgumentException>( () => connections.Connect( new ConnectedClientInfo { ConnectionGuid = Guid.Empty }, null ) );
            Assert.Empty( connections.ConnectedClients );
        }

        [Fact]
        public void UnlicensedServerStaysUnlicensed()
        {
            var license = new LicenseManager();

            Assert.False( license.IsLicensed );
            Assert.Equal( -1, license.LicenseStatus );
            Assert.Null( license.ExpireDate );
            // ObtainLicense fails here and leaves IsLicensed false.
            Assert.False( license.ObtainLicense() );
            Assert.False( license.IsLicensed );
        }

        [Fact]
        public void TheDataManagerComesFromTheCloudSettingsAndAFailedSignInIsTheStartupResult()
        {
            using( new StorageFolder() )
            using( var cloud = new NoahCloudAppApi.CloudApiServer() )
            {
                cloud.AddClient( "NoahDatabaseCoreCloud", "right-secret", "server" );
                // A fixed loopback port; both the authorize address and the resource address point
                // at it below.
                cloud.Start( "http://127.0.0.1:18445/" );
                var settings = CoreUtil.ServerSettings.Instance;
                // Before the cloud addresses are set, the manager is built without a data manager.
                var withoutCloud = new ServerManagerIF();
                Assert.Null( withoutCloud.NoahDataManager );
                withoutCloud.Dispose();

                settings.ResourceServerBaseAddres = settings.AuthorizeServerBaseAddress = "http://127.0.0.1:18445";
                // The client was registered with a different secret, so sign-in fails, and the
                // failure becomes the startup result instead of an exception.
                settings.LocalAuthorizeServerKey = "wrong-secret";
                try
                {
                    var serverManager = new ServerManagerIF();
                    CResult result;
                    serverManager.GetStartupResult( out result );
                    Assert.False( result.Succeeded );
                    Assert.StartsWith( "Data manager:", result.Message );
                    // The cloud data manager object exists even though its sign-in failed.
                    Assert.IsType<NoahDatabaseCoreCloud.NoahDatabaseCoreCloud>( serverManager.NoahDataManager );
                    serverManager.Dispose();
                }
                finally
                {
                    // Both addresses and the key go back to null so that later tests build a
                    // manager without cloud access.
                    settings.ResourceServerBaseAddres = settings.AuthorizeServerBaseAddress = settings.LocalAuthorizeServerKey = null;
                }
            }
        }

        [Fact]
        public void MissingStorageIsTheStartupResultAndClosingIsAnnounced()
        {
            // Without the shipped storage file the global objects cannot load, and that is
            // reported through the startup result.
            using( new StorageFolder( withShippedStorage: false ) )
            {
                var serverManager = new ServerManagerIF();
                CResult result;
                serverManager.GetStartupResult( out result );
                Assert.False( result.Succeeded );
                Assert.StartsWith( "Global objects storage:", result.ToString() );

                bool closing = false;
                // The handler is attached after construction; Dispose raises ServerIsClosing.
                serverManager.ServerIsClosing += () => closing = true;
                serverManager.Dispose();
                Assert.True( closing );
            }
        }
    }
}
