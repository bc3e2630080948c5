/*
 * Writes small config files into a temporary folder set as the AppDomain's DataDirectory. It
 * builds SetDebugLevelViewModel rows from them and changes levels through getSetConfigValues. Rows
 * are rebuilt after each change, so the asserts see what was written to disk.
 */
using System;
using System.IO;
using System.Linq;
using PRIVEVEX.Noah.NoahLogUtil.ViewModel;
using Xunit;

namespace PRIVEVEX.Noah.NoahLogUtil.Tests
{
    public class SetDebugLevelTests : IDisposable
    {
        /// <summary>
        /// Ends with a separator so that file names can be appended by plain concatenation.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "levels" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        public SetDebugLevelTests()
        {
            Directory.CreateDirectory(_dir);
            AppDomain.CurrentDomain.SetData("DataDirectory", _dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private string Config(string name, string appSettings)
        {
            // Besides appSettings, each file gets a log4net file appender; its file value is what
            // a row shows as LogFileName.
            File.WriteAllText(_dir + name, "<configuration><appSettings>" + appSettings + "</appSettings>" +
                "<log4net><appender name=\"file\"><file value=\"Logs\\" + name + ".log\" /></appender></log4net></configuration>");
            return name;
        }

        private static SetDebugLevelViewModel Rows()
        {
            SetDebugLevelViewModel vm = new SetDebugLevelViewModel();
            // Init fills ListObjects from the files, and a new model rereads them on every call.
            vm.Init();
            return vm;
        }

        [Fact]
        public void ChosenLevelIsWrittenToEachConfig()
        {
            Config("Server.config", "<add key=\"loggerLevel\" value=\"DEBUG\" />");
            // Here loggerLevel follows another key, so the lookup must not depend on its position.
            Config("Client.config", "<add key=\"other\" value=\"1\" /><add key=\"loggerLevel\" value=\"ERROR\" />");

            var before = Rows().ListObjects.ToDictionary(o => o.ConfigFileName);
            Assert.True(before["Server.config"].IsDebug);
            Assert.True(before["Client.config"].IsError);
            Assert.Equal("Logs\\Server.config.log", before["Server.config"].LogFileName);

            // As the dialog's OK does: DataDirectory plus the row's file name.
            getSetConfigValues getSetValues = new getSetConfigValues();
            getSetValues.setConfigValue(_dir + "Server.config", "WARN");
            getSetValues.setConfigValue(_dir + "Client.config", "FATAL");

            var after = Rows().ListObjects.ToDictionary(o => o.ConfigFileName);
            Assert.True(after["Server.config"].IsWarn && !after["Server.config"].IsDebug);
            Assert.True(after["Client.config"].IsFatal);
        }

        [Fact]
        public void FilesWithoutAKnownLevelAreLeftOut()
        {
            // None of these files is expected to yield a row: one has no loggerLevel, one has the
            // level NONE, and Server.log is not XML. NoKey.config, whose INFO follows an add
            // without a key, is also expected to give none.
            Config("NoLevel.config", "<add key=\"other\" value=\"1\" />");
            Config("Off.config", "<add key=\"loggerLevel\" value=\"NONE\" />");
            Config("NoKey.config", "<add value=\"1\" /><add key=\"loggerLevel\" value=\"INFO\" />");
            File.WriteAllText(_dir + "Server.log", "not xml");

            Assert.Empty(Rows().ListObjects);

            // A file without loggerLevel keeps its values; an add without a key is passed over.
            getSetConfigValues getSetValues = new getSetConfigValues();
            getSetValues.setConfigValue(_dir + "NoLevel.config", "DEBUG");
            // For a file without loggerLevel, the value read back is expected to be test.
            Assert.Equal("test", getSetValues.getConfigValue(_dir + "NoLevel.config"));
            getSetValues.setConfigValue(_dir + "NoKey.config", "DEBUG");
            Assert.Contains("key=\"loggerLevel\" value=\"DEBUG\"", File.ReadAllText(_dir + "NoKey.config"));
        }
    }
}
