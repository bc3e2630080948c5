/*
 * Checks that FirmwareDowngrader, given an update file, sets the version that file names on the
 * first device in the list NIBELUNG_CPD_DEVICES points to, and refuses a file that names no
 * version. Each test gets a fresh relative folder and a device list with both devices at 2.24.
 */
using System;
using System.IO;
using CPD.Downgrader;
using Xunit;

namespace CPD.Downgrader.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one after another, which these need because they all set
    /// the same process-wide environment variable.
    /// </summary>
    [Collection("Devices")]
    public class FirmwareDowngraderTests : IDisposable
    {
        // Relative: the downgrader takes an argument that starts with "/" for an option.
        private readonly string _dir = "devices" + Guid.NewGuid().ToString("N");
        private readonly string _devices;

        public FirmwareDowngraderTests()
        {
            Directory.CreateDirectory(_dir);
            _devices = Path.Combine(_dir, "devices.txt");
            File.WriteAllText(_devices, "1001 2.24\n1002 2.24\n");
            Environment.SetEnvironmentVariable("NIBELUNG_CPD_DEVICES", _devices);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("NIBELUNG_CPD_DEVICES", null);
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void Run_DowngradesFirstDevice()
        {
            string upd = Path.Combine(_dir, "NoahLinkII.2.23.upd");
            File.WriteAllText(upd, "FirmwareVersion=2.23\n");

            int rc = new FirmwareDowngrader(false).Run(new[] { upd, "/Y", "/F" });

            Assert.Equal(0, rc);
            // Only 1001 drops to 2.23; 1002 keeps 2.24.
            Assert.Equal(new[] { "1001 2.23", "1002 2.24" }, File.ReadAllLines(_devices));
        }

        [Fact]
        public void Run_RefusesFileWithoutVersion()
        {
            string upd = Path.Combine(_dir, "notes.txt");
            File.WriteAllText(upd, "no version here\n");

            Assert.Equal(-1, new FirmwareDowngrader(false).Run(new[] { upd, "/Y", "/F" }));
            Assert.Equal(new[] { "1001 2.24", "1002 2.24" }, File.ReadAllLines(_devices));
        }
    }
}
