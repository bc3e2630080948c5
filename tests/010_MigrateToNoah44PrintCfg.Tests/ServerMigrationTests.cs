/*
 * Runs the migration end to end. A cloud API server is started on a free loopback port, and a
 * server settings file pointing at it is written into a temporary working directory. The migrator
 * then builds its own server from those settings. A NoahDatabaseCoreCloud client on the same port
 * seeds the configurations and manufacturer data beforehand and reads the results back afterwards.
 * The working directory is restored and the temporary directory removed even when an assertion
 * fails.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using NoahCloudAppApi;
using NoahDataObjects;
using Privevex.Noah.BusinessAPI;
using Privevex.Utility;
using Xunit;

namespace MigrateToNoah4_4PrintCfg.Tests
{
    /// <summary>
    /// The migration through its own server handler, over the cloud API stand-in that the server
    /// settings in the working directory name (the business server itself stopped).
    /// </summary>
    public class ServerMigrationTests
    {
        const string Secret = "migration-secret";

        [Fact]
        public void Migrate_ThroughItsOwnServer_MovesThePrintConfigurationToEveryManufacturer()
        {
            // Binding to port 0 lets the system pick a free port. The listener is stopped at once
            // so the cloud server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string oldDirectory = Environment.CurrentDirectory;
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            using (var cloud = new CloudApiServer())
            {
                // The client name matches the database module's name, and the secret is the one
                // the settings file carries.
                cloud.AddClient("NoahDatabaseCoreCloud", Secret, "admin");
                cloud.AddManufacturer(7, "Acme");
                cloud.AddManufacturer(12, "Beta");
                cloud.Start("http://127.0.0.1:" + port + "/");
                var settings = new SettingsCollection();
                // The database module is loaded from the test's own output directory.
                settings.Write(SettingsCollection.MANAGEDDATABASEINTERFACE, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NoahDatabaseCoreCloud.dll"));
                settings.Write(SettingsCollection.RESOURCESERVERBASEADDRESS, "http://127.0.0.1:" + port);
                settings.Write(SettingsCollection.AUTHORIZESERVERBASEADDRESS, "http://127.0.0.1:" + port);
                settings.Write(SettingsCollection.LOCALAUTHORIZESERVERKEY, Secret);
                settings.Save(Path.Combine(dir, SettingsCollection.SERVER_9_100_SETTINGS_FILENAME));
                try
                {
                    Environment.CurrentDirectory = dir;
                    // Sets CoreUtil.ServerSettings' static `instance` field to null before the
                    // migrator creates its server, so no earlier value stands in for the settings
                    // file just written.
                    typeof(CoreUtil.ServerSettings).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);

                    // This client talks to the same cloud server and is used only to seed data and
                    // read it back.
                    var db = new NoahDatabaseCoreCloud.NoahDatabaseCoreCloud("http://127.0.0.1", port, Secret, "http://127.0.0.1", port);
                    db.ConnectAsync().Wait();
                    foreach (string scope in new[] { "config.default", "Acme" })
                    {
                        // Each scope gets a configuration record and a data record keyed
                        // "Configuration Data:" plus the record's id. The data is XML whose
                        // MDPRINTCONFIG attribute is escaped: for Acme it reads back as "<Acme/>",
                        // which the assertions below expect.
                        int id = cloud.AddConfiguration(scope, "{\"scope\":\"" + scope + "\"}");
                        cloud.AddConfiguration("Configuration Data:" + id, "{\"" + scope + "\":\"<Configuration><" + scope + " MDPRINTCONFIG='&lt;" + scope + "/&gt;'/></Configuration>\"}");
                    }
                    // Only manufacturer 7 starts with an old value, to show that it is
                    // overwritten. Manufacturer 12 starts with nothing.
                    db.PutManufacturerSetupAsync(new[] { new ManufacturerSetup { ManufacturerID = 7, Key = "MDPRINTCONFIG", SetupData = Encoding.UTF8.GetBytes("<old/>") } }).Wait();

                    MigrateToNoah4_4PrintCfg.Migrate(new BusinessAPI(MigrateToNoah4_4PrintCfg.CreateServer()));

                    foreach (int id in new[] { 7, 12 })
                    {
                        // Entries without setup data are dropped before the keys are collected.
                        var data = db.GetManufacturerSetupAsync(id, null).Result.Where(s => s.SetupData != null).ToDictionary(s => s.Key, s => Encoding.UTF8.GetString(s.SetupData));
                        Assert.Equal("<config.default/>", data["MDPRINTCONFIG"]);
                        Assert.Equal("<Acme/>", data["MDPRINTCONFIG.Acme"]);
                    }
                }
                finally
                {
                    // Runs even when an assertion fails, so later tests keep their working
                    // directory and the temporary directory is removed.
                    Environment.CurrentDirectory = oldDirectory;
                    Directory.Delete(dir, true);
                }
            }
        }
    }
}
