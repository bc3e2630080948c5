/*
 * Tests the print-configuration migration against TestServer's in-memory handler. Migrate copies
 * MDPRINTCONFIG from the global configuration and from each integration into every manufacturer's
 * data. The global value is stored under "MDPRINTCONFIG" and each integration's value under
 * "MDPRINTCONFIG.<name>". The tests also cover DeleteExistingConfiguration,
 * PrintManufacturerDataAccess with unknown ids or keys, and the console entry point. B and S
 * convert between strings and UTF-8 bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Privevex.Noah;
using Xunit;

namespace MigrateToNoah4_4PrintCfg.Tests
{
    public class MigratorTests
    {
        private static byte[] B(string s)
        {
            return Encoding.UTF8.GetBytes(s);
        }

        private static string S(byte[] b)
        {
            return Encoding.UTF8.GetString(b);
        }

        [Fact]
        public void Migrate_MovesEachScopesPrintConfigurationIntoEveryManufacturer()
        {
            TestServer server = new TestServer();
            server.Global = TestServer.Configuration("<global/>");
            // Level 0 holds "<acme/>" and level 1 holds "<global/>". The expectations below show
            // that the lowest non-empty level is used: Acme takes level 0, Beta falls to level 1,
            // and Gamma, empty at every level, leaves the manufacturer's old value untouched.
            server.Integrations["Acme"] = TestServer.Configuration("<acme/>", "<global/>");
            server.Integrations["Beta"] = TestServer.Configuration("", "<global/>");
            server.Integrations["Gamma"] = TestServer.Configuration("", "");
            server.Manufacturers[7] = new Dictionary<string, byte[]>
            {
                { "MDPRINTCONFIG", B("<old/>") }, { "MDPRINTCONFIG.Gamma", B("<old gamma/>") }, { "Other", B("x") }
            };
            // A manufacturer with no data at all still receives the migrated keys: afterwards it
            // holds exactly three.
            server.Manufacturers[12] = null;

            MigrateToNoah4_4PrintCfg.Migrate(server.Api());

            foreach (int id in new[] { 7, 12 })
            {
                Dictionary<string, byte[]> data = server.Manufacturers[id];
                // The global value overwrites the old "<old/>" entry.
                Assert.Equal("<global/>", S(data["MDPRINTCONFIG"]));
                Assert.Equal("<acme/>", S(data["MDPRINTCONFIG.Acme"]));
                Assert.Equal("<global/>", S(data["MDPRINTCONFIG.Beta"]));
            }
            Assert.Equal(3, server.Manufacturers[12].Count);
            Assert.Equal("<old gamma/>", S(server.Manufacturers[7]["MDPRINTCONFIG.Gamma"]));
            // Keys other than print configurations survive the migration.
            Assert.Equal("x", S(server.Manufacturers[7]["Other"]));
        }

        [Fact]
        public void DeleteExistingConfiguration_RemovesOnlyThatScopesKeyFromEveryManufacturer()
        {
            TestServer server = new TestServer();
            server.Manufacturers[7] = new Dictionary<string, byte[]> { { "MDPRINTCONFIG", B("g") }, { "MDPRINTCONFIG.Acme", B("a") } };
            server.Manufacturers[12] = new Dictionary<string, byte[]> { { "MDPRINTCONFIG.Acme", B("a") } };

            MigrateToNoah4_4PrintCfg.DeleteExistingConfiguration(server.Api(), "Beta");
            // No manufacturer has a Beta key, so nothing is saved at all.
            Assert.Equal(0, server.Saves);

            MigrateToNoah4_4PrintCfg.DeleteExistingConfiguration(server.Api(), "Acme");
            // Only "MDPRINTCONFIG.Acme" is removed, and it is removed from every manufacturer that
            // has it.
            Assert.Equal(new[] { "MDPRINTCONFIG" }, server.Manufacturers[7].Keys);
            Assert.Empty(server.Manufacturers[12]);

            // The scope "config.default" names the unsuffixed global key.
            MigrateToNoah4_4PrintCfg.DeleteExistingConfiguration(server.Api(), "config.default");
            Assert.Empty(server.Manufacturers[7]);
        }

        [Fact]
        public void DataAccess_UnknownManufacturerOrKeyFails()
        {
            TestServer server = new TestServer();
            server.Manufacturers[7] = new Dictionary<string, byte[]>();
            PrintManufacturerDataAccess prda = new PrintManufacturerDataAccess(server.Api());

            NoahException e = Assert.Throws<NoahException>(() => prda.PutData(99, "K", B("v")));
            Assert.Equal("Could not locate Manufacturer #99", e.Message);
            Assert.Throws<NoahException>(() => prda.GetData(99, "K"));
            Assert.Throws<NoahException>(() => prda.DeleteData(99, "K"));
            // For a known manufacturer a missing key is a KeyNotFoundException, while an unknown
            // manufacturer is a NoahException.
            Assert.Throws<KeyNotFoundException>(() => prda.GetData(7, "K"));

            prda.DeleteData(7, "K");
            // Deleting a key that is not there does not fail, and it still saves the manufacturer
            // once.
            Assert.Equal(1, server.Saves);
        }

        [Fact]
        public void Migrate_LeavesAScopeWithoutAValueAndMigratesTheOthers()
        {
            TestServer server = new TestServer();
            server.Integrations["Acme"] = TestServer.Configuration("<acme/>");
            // This integration has no properties at all, and Global is empty too, so neither of
            // them writes anything.
            server.Integrations["ClinicB"] = new NoahConfiguration();
            server.Manufacturers[7] = new Dictionary<string, byte[]> { { "MDPRINTCONFIG", B("<old/>") } };

            MigrateToNoah4_4PrintCfg.Migrate(server.Api());

            Assert.Equal("<old/>", S(server.Manufacturers[7]["MDPRINTCONFIG"]));
            Assert.Equal("<acme/>", S(server.Manufacturers[7]["MDPRINTCONFIG.Acme"]));
            Assert.Equal(2, server.Manufacturers[7].Count);
        }

        [Fact]
        public void Main_WithoutQuietPrintsTheUsageOnly()
        {
            TestServer server = new TestServer();
            // The console output is captured and restored in finally, so later tests get the real
            // console even if Invoke throws.
            TextWriter stdout = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Main is a non-public static method, so it is found and called by reflection.
                typeof(MigrateToNoah4_4PrintCfg).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { "-NOLOG" } });
            }
            finally
            {
                Console.SetOut(stdout);
            }
            // The usage text prints "%prog%" literally.
            Assert.Equal("example usage:" + Environment.NewLine + "%prog%" + Environment.NewLine, output.ToString());
        }
    }
}
