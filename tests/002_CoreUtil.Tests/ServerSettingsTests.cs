/*
 * Tests ServerSettings, a singleton that reads and writes its settings file in the working
 * directory. Each test gets a new temporary folder, makes it current, and clears the private
 * static instance field by reflection. This makes the first read of Instance build a new object
 * from the file that test has just written. The tests cover loading values and defaults, writing
 * global client settings back to the file, reloading, Backup of values held in memory, and a
 * missing file. Dispose puts the old working directory back and deletes the folder.
 */
using System;
using System.IO;
using System.Reflection;
using CoreUtil;
using NoahDataObjects;
using Privevex.Utility;
using Xunit;

namespace CoreUtil.Tests
{
    /// <summary>
    /// ServerSettings keeps its files in the working directory ("."): each test runs in a fresh
    /// folder with a fresh instance.
    /// </summary>
    public class ServerSettingsTests : IDisposable
    {
        readonly string oldDirectory = Environment.CurrentDirectory;
        /// <summary>
        /// A GUID in the path keeps each test's folder apart from every other test and from earlier
        /// runs.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "CoreUtilTests", Guid.NewGuid().ToString());

        public ServerSettingsTests()
        {
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
            // Without this reset, Instance would return the object an earlier test built, with
            // that test's values, and the file written here would never be read.
            typeof(ServerSettings).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        public void Dispose()
        {
            // The old directory is made current again before the delete, because the process's
            // current directory cannot be removed on every platform.
            Environment.CurrentDirectory = oldDirectory;
            Directory.Delete(dir, true);
        }

        string SettingsFile
        {
            // This is the same file ServerSettings finds through ".", because the constructor made
            // dir the working directory.
            get { return Path.Combine(dir, SettingsCollection.SERVER_9_100_SETTINGS_FILENAME); }
        }

        void WriteSettings(params object[] keysAndValues)
        {
            var file = new SettingsCollection();
            // Arguments alternate between key and value, so an odd count reads past the end of the
            // array and throws.
            for (int i = 0; i < keysAndValues.Length; i += 2)
                file.Write((string)keysAndValues[i], keysAndValues[i + 1]);
            file.Save(SettingsFile);
        }

        [Fact]
        public void LoadsTheSettingsFile()
        {
            // Each value is given in the type the setting is stored as (UInt16 for the port, long
            // for the size). The size of 0 checks that zero falls back to the default.
            WriteSettings(SettingsCollection.BROADCASTPORT, (UInt16)6000,
                          SettingsCollection.RESTARTMOBILESERVICERETRYTIME, 5000,
                          SettingsCollection.PRE48LOGSREMOVED, true,
                          SettingsCollection.STGFOLDERPATH, "/data/noah",
                          SettingsCollection.HIPAALOGMAXFILESIZEKB, 0L);

            ServerSettings s = ServerSettings.Instance;

            Assert.Equal(6000, s.BroadcastPort);
            Assert.Equal(5000, s.RestartMobileServicesRetryTime);
            Assert.True(s.Pre48LogsRemoved);
            Assert.Equal("/data/noah", s.GetNoahDatabaseFolder());
            // Missing keys keep the initial values; zero and null take the defaults.
            Assert.Equal(5041, s.BroadcastPortMobileTx);
            // 100 * 1024 is the default that replaces the 0 written above, not an initial value.
            Assert.Equal(100 * 1024, s.HipaaLogMaxFileSizeKb);
            Assert.Equal("Token", s.TokenPath);
            // The TCP port is never written, so it keeps the remoting default constant.
            Assert.Equal(SettingsCollection.SERVER_REMOTING_DEFAULT_SETTINGS_PORT, s.TCPPort);
            Assert.Equal(5, s.LoginSystemInf.LockAccountAfterBadAtempts);
            Assert.Empty(s.NotificationCategories);
        }

        [Fact]
        public void GlobalClientSettingsAreWrittenToTheFileAndReloaded()
        {
            WriteSettings(SettingsCollection.HIPAALOGINTERFACE, "hipaa.xml");
            ServerSettings s = ServerSettings.Instance;

            // Both calls write to the file at once, which is why a separate SettingsCollection
            // loaded from disk sees 7 and "db.xml" without any Backup.
            s.SetGlobalClientSettings(SettingsCollection.PINGTIMEMINUTES, 7);
            s.UpdateManagedDBInterfaceSetting("db.xml");
            var file = new SettingsCollection();
            file.Load(SettingsFile);
            Assert.Equal(7, file.Read(SettingsCollection.PINGTIMEMINUTES, null));
            Assert.Equal("db.xml", file.Read(SettingsCollection.MANAGEDDATABASEINTERFACE, null));

            s.RemoveGlobalClientSettings(SettingsCollection.PINGTIMEMINUTES);
            file.Load(SettingsFile);
            // Reading with a null default returns null for a removed key, so this proves the key
            // has left the file and not just the memory.
            Assert.Null(file.Read(SettingsCollection.PINGTIMEMINUTES, null));

            // Another process turns on patient editing in the file.
            file.Write(SettingsCollection.MOBILEAPPEDITPATIENTSENABLED, true);
            file.Save(SettingsFile);
            // LoadReloadableSettings rereads the file, so a change made by another writer after
            // Instance was built becomes visible.
            s.LoadReloadableSettings();
            Assert.Equal(true, s.GetGlobalClientSettings(SettingsCollection.MOBILEAPPEDITPATIENTSENABLED));

            Assert.Equal("hipaa.xml", s.GetGlobalClientSettings(SettingsCollection.HIPAALOGINTERFACE));
            s.HIPAALogTempDisable();
            // HIPAALogTempDisable blanks the interface to an empty string, not null. A name that
            // is not a global client setting reads as null.
            Assert.Equal("", s.GetGlobalClientSettings(SettingsCollection.HIPAALOGINTERFACE));
            Assert.Null(s.GetGlobalClientSettings("NotAGlobalClientSetting"));
        }

        [Fact]
        public void BackupSavesWhatIsHeldInMemory()
        {
            WriteSettings();
            ServerSettings s = ServerSettings.Instance;
            s.Pre48LogsRemoved = true;
            var login = new LoginSystemInf();
            login.LoginSystemEnabled = true;
            s.SetGlobalClientSettings(SettingsCollection.LoginSystemInf_Key, login);
            s.SetGlobalClientSettings(SettingsCollection.MobileCnf_Key, new MobileCnf());
            // A value set through the settings API is read back at once and the backup keeps it.
            s.SetGlobalClientSettings(SettingsCollection.HIPAALOGINTERFACE, "hipaa.xml");
            s.SetGlobalClientSettings(SettingsCollection.PINGTIMEMINUTES, 7);
            Assert.Equal("hipaa.xml", s.GetGlobalClientSettings(SettingsCollection.HIPAALOGINTERFACE));

            // Backup writes what is in memory, including Pre48LogsRemoved, which was set through a
            // property and not through the settings API.
            Assert.True(s.Backup());

            // Dropping the instance again forces the values below to come from the file that
            // Backup just saved.
            typeof(ServerSettings).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            ServerSettings reloaded = ServerSettings.Instance;
            Assert.True(reloaded.Pre48LogsRemoved);
            Assert.Equal(7, reloaded.PingTime);
            Assert.True(reloaded.LoginSystemInf.LoginSystemEnabled);
            Assert.NotNull(reloaded.MobileCnf);
        }

        [Fact]
        public void MissingSettingsFileThrows()
        {
            // No settings were written, so the folder is empty and the first read of Instance
            // throws.
            Assert.Throws<FileNotFoundException>(() => ServerSettings.Instance);
        }
    }
}
