/*
 * Checks that NetworkSettingCollections creates network.sx with default values when it is missing,
 * writes changes on Save so that a new instance reads them back, and derives a threshold from
 * speed and load. xUnit makes a new instance for every test, so the constructor and Dispose delete
 * the file around each test and each one starts without it.
 */
using System;
using System.IO;
using PRIVEVEX.Noah.CommonUtil;
using Xunit;

namespace CommonUtil.Tests
{
    /// <summary>
    /// The network settings file in the common application data folder.
    /// </summary>
    public class NetworkSettingCollectionsTests : IDisposable
    {
        static readonly string SettingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Privevex", "Noah4", "network.sx");

        public NetworkSettingCollectionsTests()
        {
            File.Delete(SettingsFile);
        }

        public void Dispose()
        {
            File.Delete(SettingsFile);
        }

        [Fact]
        public void MissingFileIsCreatedAndGivesTheDefaults()
        {
            NetworkSettingCollections settings = new NetworkSettingCollections();

            Assert.True(File.Exists(SettingsFile));
            Assert.Equal(20u, settings.WaitTime);
            Assert.Equal(120u, settings.ReconnectWaitTime);
            Assert.Equal(240u, settings.PingWaitTime);
            Assert.Equal(new uint?[] { 0, 0, 0 }, settings.Load);
        }

        [Fact]
        public void ChangedSettingsAreSavedAndReadBack()
        {
            NetworkSettingCollections settings = new NetworkSettingCollections();
            settings.WAN = true;
            settings.NetworkSpeed = 1000;
            settings.Load[1] = 250;
            // A null entry has to come back as null after the round trip.
            settings.Thresshold[2] = null;
            settings.Save();

            NetworkSettingCollections read = new NetworkSettingCollections();

            Assert.True(read.WAN);
            Assert.Equal(1000u, read.NetworkSpeed);
            Assert.Equal(250u, read.Load[1]);
            Assert.Null(read.Thresshold[2]);
        }

        [Fact]
        public void ThresholdIsTheLoadsShareOfTheSpeed()
        {
            NetworkSettingCollections settings = new NetworkSettingCollections();

            // A load of 250 at a speed of 1000 is a quarter, giving 25; a zero speed or a null
            // load gives 95 instead.
            Assert.Equal(25u, settings.CalcThressHold(1000, 250, false));
            Assert.Equal(95u, settings.CalcThressHold(0, 250, false));
            Assert.Equal(95u, settings.CalcThressHold(1000, null, false));
        }
    }
}
