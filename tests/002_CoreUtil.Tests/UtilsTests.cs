/*
 * Checks Utils helpers, among them loading an INoah4HIPAALog connector from a folder chosen by the
 * configured assembly suffix. The static constructor writes a SystemSettings.config with the
 * suffix Sql and a log folder into a fresh temp tree, and each loading test copies this test
 * assembly into a folder of its own under the file name the loader should look for, so the
 * connector found there is TestHIPAALogConnector.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using CoreHelper;
using NoahDataInterfaces;
using PRIVEVEX.Noah.SettingsCollection;
using Xunit;

namespace CoreUtil.Tests
{
    /// <summary>
    /// A data connector as the database interface folder holds one.
    /// </summary>
    public class TestHIPAALogConnector : INoah4HIPAALog
    {
        public void HIPAALogAddRec(HIPAALogRec hlr) { }
        public HIPAALogCapabilities HIPAALogGetCapabilties() => HIPAALogCapabilities.HIPAALOG_NONE;
        public List<HIPAALogRec> HIPAALogGetRecords() => null;
        public int HIPAALogDeleteRecords(DateTime priorToDate) => 0;
        public string[] HIPAALogGetArchivedFiles() => null;
        public List<HIPAALogRec> HIPAALogGetArchivedRecords(string archivedFile) => null;
        public string HIPAALogBackup(string path) => null;
        public string HIPAALogRestoreFromBackup(string path) => null;
    }

    public class UtilsTests
    {
        static readonly string dir = Path.Combine(Path.GetTempPath(), "CoreUtilTests", Guid.NewGuid().ToString());
        static readonly string logDir = Path.Combine(dir, "Logs");

        static UtilsTests()
        {
            Directory.CreateDirectory(logDir);
            // Set before the file is written, so Save and the code under test use the same path;
            // the static constructor runs once, before any test in the class.
            SettingsStorage.ConfigFilePath = Path.Combine(dir, "SystemSettings.config");
            new XElement("Noah",
                new XElement(SettingsStorage.Noah2008 + "SystemSettings",
                    new XElement("ConnectionStringAssemblySurffix", "Sql"),
                    new XElement("LogFilePath", logDir))).Save(SettingsStorage.ConfigFilePath);
        }

        static string InterfaceFolder(string connectorFile)
        {
            string folder = Path.Combine(dir, Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            // Copying this assembly under the connector's file name gives the loader a file that
            // holds TestHIPAALogConnector.
            File.Copy(typeof(TestHIPAALogConnector).Assembly.Location, Path.Combine(folder, connectorFile));
            return folder;
        }

        [Fact]
        public void WriteDataSplitsEachByteIntoNibbles()
        {
            // Each byte becomes its high and low nibble, 0xAB giving 0x0A, 0x0B and 0x12 giving
            // 0x01, 0x02, and one 0x00 ends the result.
            Assert.Equal(new byte[] { 0x0A, 0x0B, 0x01, 0x02, 0x00 }, Utils.WriteData(new byte[] { 0xAB, 0x12 }));
        }

        [Fact]
        public void FormatDateTimeGivesNullForNoDate()
        {
            Assert.Equal("2024/03/05 14:07:09", Utils.FormatDateTime(new DateTime(2024, 3, 5, 14, 7, 9)));
            Assert.Null(Utils.FormatDateTime(DateTime.MinValue));
        }

        [Fact]
        public void LoadsTheHIPAALogConnectorNamedByTheSuffix()
        {
            INoah4HIPAALog log = Utils.LoadHIPAALogAssembly(InterfaceFolder("DataConnectSql.dll"));

            Assert.IsType<TestHIPAALogConnector>(log);
        }

        [Fact]
        public void MissingConnectorFallsBackToThePlainOneAndLogsIt()
        {
            // Only the plain DataConnect.dll exists, so the Sql one is missing; the connector
            // still loads, and the miss is written to NoahLoadConnector.log in the configured log
            // folder.
            INoah4HIPAALog log = Utils.LoadHIPAALogAssembly(InterfaceFolder("DataConnect.dll"));

            Assert.IsType<TestHIPAALogConnector>(log);
            Assert.Equal(Path.Combine(logDir, "NoahLoadConnector.log"), Utils.GetLogFilePath());
            Assert.Contains("PN file is : Sql", File.ReadAllText(Utils.GetLogFilePath()));
        }
    }
}
