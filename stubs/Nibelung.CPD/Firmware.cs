// Stand-in for the NoahLINK Wireless device stack Nibelung.CPD: the firmware of a simulated device.
// An update file is text with a line "FirmwareVersion=<version>"; a file without one is refused.
using System;
using System.IO;
using System.Threading;

namespace Nibelung.CPD
{
    public static class FirmwareHelpers
    {
        /// <summary>The firmware version an update file holds, or null when it holds none.</summary>
        public static Version VerifyGetUpdateVersion(string updateFile)
        {
            if (!File.Exists(updateFile))
                return null;
            foreach (string line in File.ReadAllLines(updateFile))
            {
                int eq = line.IndexOf('=');
                Version version;
                if (eq > 0 && line.Substring(0, eq).Trim() == "FirmwareVersion" && Version.TryParse(line.Substring(eq + 1).Trim(), out version))
                    return version;
            }
            return null;
        }
    }

    public class Firmware : IFirmware
    {
        private readonly SimulatedDevice _device;

        internal Firmware(SimulatedDevice device)
        {
            _device = device;
        }

        /// <summary>An update to a lower version than the device has is refused unless this is set.</summary>
        public bool AllowDowngrade { get; set; }

        public void DoUpdate(string updateFile, UpdateProgressCallback callback)
        {
            Version version = FirmwareHelpers.VerifyGetUpdateVersion(updateFile);
            if (version == null || (version < _device.FirmwareVersionNumber && !AllowDowngrade))
            {
                callback(0, -1);
                return;
            }
            for (int percentage = 0; percentage < 100; percentage += 10)
            {
                callback(percentage, 0);
                Thread.Sleep(20);
            }
            _device.Flash(version);
            callback(100, 1);
        }
    }
}
