// Stand-in for the NoahLINK Wireless device stack Nibelung.CPD: simulated devices only.
// The devices are the lines "<serial> <firmware version> [<Nrf version>]" of the text file named by
// the environment variable NIBELUNG_CPD_DEVICES; no file, no devices. Without a third field the Nrf
// version is the firmware version. An update rewrites the line (both versions).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Nibelung.CPD
{
    public interface IEnumeratedDevice
    {
        IDeviceInfo DeviceInfo { get; }
    }

    public interface IDeviceInfo
    {
        ulong SerialNumber { get; }
        Version FirmwareVersionNumber { get; }
        string FirmwareVersion { get; }
        string NrfFirmwareVersion { get; }
        IFirmware Firmware { get; }
    }

    public interface IFirmware
    {
        void DoUpdate(string updateFile, UpdateProgressCallback callback);
    }

    /// <summary>Progress of an update: status 0 running, 1 done, negative failed.</summary>
    public delegate void UpdateProgressCallback(int percentage, int statusCode);

    /// <summary>The electronic label of a device (not read by this stand-in).</summary>
    public class ElectronicLabelCollection : List<KeyValuePair<string, string>>
    {
    }

    public class DeviceEnumerator
    {
        public const string DevicesVariable = "NIBELUNG_CPD_DEVICES";

        public IEnumeratedDevice[] EnumerateAllDevices(bool includeBusy)
        {
            string file = Environment.GetEnvironmentVariable(DevicesVariable);
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return new IEnumeratedDevice[0];
            var devices = new List<IEnumeratedDevice>();
            foreach (string line in File.ReadAllLines(file))
            {
                string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                ulong serial;
                Version version;
                Version nrf = null;
                if (parts.Length >= 2 && ulong.TryParse(parts[0], out serial) && Version.TryParse(parts[1], out version)
                    && (parts.Length < 3 || Version.TryParse(parts[2], out nrf)))
                    devices.Add(new SimulatedDevice(file, serial, version, nrf));
            }
            return devices.ToArray();
        }
    }

    internal class SimulatedDevice : IEnumeratedDevice, IDeviceInfo
    {
        private readonly string _file;

        private bool _hasNrf;

        public SimulatedDevice(string file, ulong serial, Version version, Version nrf = null)
        {
            _file = file;
            SerialNumber = serial;
            FirmwareVersionNumber = version;
            _hasNrf = nrf != null;
            NrfVersionNumber = nrf ?? version;
            Firmware = new Firmware(this);
        }

        public IDeviceInfo DeviceInfo { get { return this; } }
        public ulong SerialNumber { get; private set; }
        public Version FirmwareVersionNumber { get; private set; }
        public string FirmwareVersion { get { return FirmwareVersionNumber.ToString(2); } }
        public Version NrfVersionNumber { get; private set; }
        public string NrfFirmwareVersion { get { return NrfVersionNumber.ToString(2); } }
        public IFirmware Firmware { get; private set; }

        internal void Flash(Version version)
        {
            FirmwareVersionNumber = version;
            NrfVersionNumber = version;
            var lines = File.ReadAllLines(_file).Select(line =>
                line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() == SerialNumber.ToString()
                    ? SerialNumber + " " + version + (_hasNrf ? " " + version : "") : line);
            File.WriteAllLines(_file, lines.ToArray());
        }

        public override string ToString()
        {
            return string.Format("NoahLINK Wireless {0} (firmware {1})", SerialNumber, FirmwareVersion);
        }
    }
}
