/*
 * Runs the two upgrader executables as child processes under Mono with -s. Each test checks the
 * exit code, the device list the program rewrites and the files it leaves behind. Every test gets
 * its own temporary folder, deleted in Dispose, and the device file path reaches the child through
 * the NIBELUNG_CPD_DEVICES variable.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace NoahlinkWirelessFirmwareUpgrader.Tests
{
    public class SilentUpgradeTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps folders apart, since xUnit creates a new instance for each
        /// test.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "nlw" + Guid.NewGuid().ToString("N"));
        private readonly string _devices;

        public SilentUpgradeTests()
        {
            Directory.CreateDirectory(_dir);
            _devices = Path.Combine(_dir, "devices.txt");
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        // WinForms under Mono needs a display even when the form is never shown.
        private int Run(string exe, string workDir)
        {
            var info = new ProcessStartInfo("xvfb-run", "-a mono \"" + exe + "\" -s")
            {
                UseShellExecute = false,
                WorkingDirectory = workDir
            };
            info.EnvironmentVariables["NIBELUNG_CPD_DEVICES"] = _devices;
            // MONO_IOMAP=all lets Mono ignore case and backslash differences in paths. TMPDIR
            // sends temporary files to workDir so the tests can see what was left there.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["TMPDIR"] = workDir;
            using (Process process = Process.Start(info))
            {
                // Waits at most two minutes; WaitForExit returns false if the process is still
                // running.
                Assert.True(process.WaitForExit(120000), "timed out");
                return process.ExitCode;
            }
        }

        [Fact]
        public void NLWUpgrader_Silent_UpgradesEveryDeviceAndRemovesItsFolder()
        {
            // Each line is a device number followed by one or two firmware versions, and every
            // version should end at 2.24.
            File.WriteAllText(_devices, "1001 2.20\n1002 2.24 2.23\n1003 2.24\n");
            string temp = Path.Combine(_dir, "tmp");
            Directory.CreateDirectory(temp);

            int rc = Run(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NLWUpgrader.exe"), temp);

            Assert.Equal(0, rc);
            Assert.Equal(new[] { "1001 2.24", "1002 2.24 2.24", "1003 2.24" }, File.ReadAllLines(_devices));
            Assert.Empty(Directory.GetFileSystemEntries(temp));
        }

        [Fact]
        public void Upgrader_Silent_FailedUpdate_ExitsOneAndRemovesUnpackedFiles()
        {
            // The stand-in refuses to put 2.24 on a device that has a newer firmware.
            File.WriteAllText(_devices, "1001 2.30\n");
            string run = Path.Combine(_dir, "run");
            Directory.CreateDirectory(run);
            // The executable runs from a folder of its own, so after the failed update it must be
            // the only file there.
            string exe = Path.Combine(run, "NoahlinkWirelessFirmwareUpgrader.exe");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NoahlinkWirelessFirmwareUpgrader.exe"), exe);

            int rc = Run(exe, run);

            Assert.Equal(1, rc);
            Assert.Equal(new[] { "1001 2.30" }, File.ReadAllLines(_devices));
            Assert.Equal(new[] { exe }, Directory.GetFiles(run));
        }
    }
}
