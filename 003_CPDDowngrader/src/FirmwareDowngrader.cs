/*
 * Drives one firmware update of a NoahLINK Wireless from the command line. Run parses the options
 * and the manifest path, reads the firmware version from the manifest, enumerates devices and
 * picks one, either automatically or through SimpleMenu, then hands it to TryUpdate. TryUpdate
 * compares the manifest version with the device's, asks for confirmation unless /Y was given,
 * enables downgrades on the device's firmware object and runs the update, with UpdateCallback
 * reporting progress. All output goes through the SafeConsole in _console, which Run replaces once
 * the options are known.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Nibelung.CPD;

namespace CPD.Downgrader {

    internal class FirmwareDowngrader {

        /// <summary>
        /// Set from Program; decides whether console decoration is allowed and whether progress is
        /// drawn as a bar or printed as lines.
        /// </summary>
        private readonly bool _hasIoPermission;
        private bool _isDowngrade;
        private bool _suppressPrompt;
        private bool _autoSelectFirstDevice;
        private SafeConsole _console;

        private const string ProgramHeader = "CPD Downgrader version {0}";
        private const string HelpText = "Syntax: Downgrader [options] <upd-manifest>{0}{0}Options:{0} /Y     Suppresses prompting to confirm you want to apply the update.{0} /F     Automatically select first NoahLINK Wireless found.{0}";

        public FirmwareDowngrader(bool hasIoPermission) {
            this._hasIoPermission = hasIoPermission;
        }

        public int Run(string[] args) {
            // Until the options are parsed, decoration is suppressed only when IO permission is
            // missing, so argument errors are coloured only when permitted.
            _console = new SafeConsole(!_hasIoPermission);

            var manifestFilename = ParseArguments(args);

            if (manifestFilename == null)
                return -1;

            // With permission, the console is rebuilt so that /Y also turns off colours, cursor
            // hiding and the Ctrl+C handler; without permission it stays suppressed.
            if (_hasIoPermission)
                _console = new SafeConsole(_suppressPrompt);

            // A null version means the manifest did not verify, and the run ends with -1.
            Version manifestVersion = FirmwareHelpers.VerifyGetUpdateVersion(manifestFilename);
            if (manifestVersion == null) {
                ShowError(false, "Invalid UPD manifest!");
                return -1;
            }

            _console.WriteLine("This tool is for test purposes only!");
            _console.WriteLine();
            _console.WriteLine("Manifest '{0}' containing Firmware version {1} found", new object[] {
                    manifestFilename,
                    manifestVersion
                });
            _console.WriteLine();
            IEnumeratedDevice[] enumeratedDevices = new DeviceEnumerator().EnumerateAllDevices(true);
            if (enumeratedDevices.Length == 0) {
                ShowError(false, "No NoahLINK Wireless's found!");
                return -1;
            }
            IEnumeratedDevice enumeratedDevice;
            int? nullable;
            // /F takes index 0, the first enumerated device, without showing the menu.
            if (_autoSelectFirstDevice)
                nullable = 0;
            else {
                nullable = SimpleMenu.UserMenu(enumeratedDevices.Select(r => r.DeviceInfo.ToString()).ToList(), "NoahLINK Wireless's found");
                _console.WriteLine();
                _console.WriteLine();
                // Null means Escape was pressed in the menu, which counts as a normal exit with
                // code 0.
                if (nullable == null)
                    return 0;
            }
            var enumeratedDeviceIndex = nullable.Value;
            enumeratedDevice = enumeratedDevices[enumeratedDeviceIndex];
            // The exit code is 0 whatever the update reports; exceptions from the update propagate
            // to Program.Main.
            TryUpdate(manifestFilename, manifestVersion, enumeratedDevice);
            return 0;
        }

        /// <summary>
        /// With showSyntax, the program header and the help text surround the red message;
        /// otherwise only the red message is written. errorMessage is a format string filled from
        /// args.
        /// </summary>
        private void ShowError(bool showSyntax, string errorMessage, params object[] args) {
            if (showSyntax) {
                _console.WriteLine();
                _console.WriteLine(ProgramHeader, new object[] {
                        GetProgramVersion()
                    });
                _console.WriteLine();
                _console.SetForegroundColor(ConsoleColor.Red);
                _console.WriteLine(errorMessage, args);
                _console.ResetColor();
                _console.WriteLine();
                _console.WriteLine(HelpText, new object[] {
                        Environment.NewLine
                    });
            } else {
                _console.SetForegroundColor(ConsoleColor.Red);
                _console.WriteLine(errorMessage, args);
                _console.ResetColor();
            }
        }

        private static string GetProgramVersion() {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            // Falls back to 1.0 when the assembly has no location.
            if (executingAssembly.Location == null)
                return "1.0";
            return FileVersionInfo.GetVersionInfo(executingAssembly.Location).FileVersion;
        }

        private string ParseArguments(IEnumerable<string> args) {
            string result = null;
            foreach (string str in args) {
                // Options are case-insensitive and may start with '-' or '/', so '-y' and '/Y'
                // match alike; the converted copy is only compared, and the kept path stays as
                // typed.
                string value = str.ToUpperInvariant().Replace('-', '/');
                if (value == "/Y") {
                    _suppressPrompt = true;
                } else if (value == "/F") {
                    _autoSelectFirstDevice = true;
                } else {
                    // Any other argument starting with '-' or '/' is rejected as an unknown
                    // option, even if it is meant as a path.
                    if (value.StartsWith("/")) {
                        ShowError(true, "Unknown option: {0}", new object[] {
                                str
                            });
                        return null;
                    }
                    // When several non-option arguments are given, the last one becomes the
                    // manifest.
                    result = str;
                }
            }
            if (result == null) {
                ShowError(true, "Missing parameter");
                return null;
            }
            if (File.Exists(result))
                return result;
            ShowError(false, "UPD manifest '{0}' not found!", new object[] {
                    result
                });
            return null;
        }

        private void TryUpdate(string updateManifest, Version manifestVersion, IEnumeratedDevice enumeratedDevice) {
            // Example: manifest 2.0 against device 1.5 is An Upgrade, 2.0 against 2.0 is A Repair,
            // and 1.0 against 1.5 is A Downgrade.
            bool flag1 = manifestVersion > enumeratedDevice.DeviceInfo.FirmwareVersionNumber;
            bool flag2 = manifestVersion == enumeratedDevice.DeviceInfo.FirmwareVersionNumber;
            _isDowngrade = !flag1 && !flag2;
            string str = flag1 ? "An Upgrade" : (flag2 ? "A Repair" : "A Downgrade");
            _console.SetForegroundColor(ConsoleColor.Yellow);
            _console.WriteLine("NoahLINK Wireless Firmware version : {0}  ({1})", new object[] {
                    enumeratedDevice.DeviceInfo.FirmwareVersionNumber,
                    enumeratedDevice.DeviceInfo.FirmwareVersion
                });
            DisplayDeviceInfo(enumeratedDevice);
            _console.WriteLine("UPD manifest Firmware version      : {0}", new object[] {
                    manifestVersion
                });
            _console.WriteLine("This update will be                : {0}", new object[] {
                    str.ToUpperInvariant()
                });
            _console.WriteLine();
            if (!_suppressPrompt) {
                _console.Write("Do you wish to proceed (Y/N) ? ");
                _console.ResetColor();
                // Reads the key straight from System.Console; any key other than Y aborts without
                // touching the device.
                ConsoleKey key = System.Console.ReadKey().Key;
                _console.WriteLine();
                if (key != ConsoleKey.Y) {
                    _console.WriteLine("Update aborted!");
                    return;
                }
            }
            (enumeratedDevice.DeviceInfo.Firmware as Firmware).AllowDowngrade = true;
            // Cancelling the event keeps Ctrl+C from ending the process while the firmware is
            // written; it is registered only when decoration is not suppressed.
            _console.SetCancelKeyPress(new ConsoleCancelEventHandler((sender, args) => args.Cancel = true));
            try {
                _console.WriteLine();
                _console.SetForegroundColor(ConsoleColor.Red);
                _console.WriteLine("Updating NoahLINK Wireless Firmware. DO NOT INTERRUPT!");
                _console.WriteLine();
                _console.SetForegroundColor(ConsoleColor.White);
                _console.SetCursorVisible(false);
                // Blocks while UpdateCallback receives progress; afterwards the same device object
                // is read again to show the new version.
                enumeratedDevice.DeviceInfo.Firmware.DoUpdate(updateManifest, new UpdateProgressCallback(UpdateCallback));
                _console.WriteLine();
                _console.WriteLine("New Firmware:");
                DisplayDeviceInfo(enumeratedDevice);
                _console.WriteLine("NoahLINK Wireless Firmware version : {0}  ({1})", new object[] {
                        enumeratedDevice.DeviceInfo.FirmwareVersionNumber,
                        enumeratedDevice.DeviceInfo.FirmwareVersion
                    });
            } finally {
                // Runs even when the update throws, so colour and cursor are restored before the
                // exception reaches Program.Main.
                _console.WriteLine();
                _console.WriteLine();
                _console.ResetColor();
                _console.SetCursorVisible(true);
            }
        }

        private void DisplayDeviceInfo(IEnumeratedDevice enumeratedDevice) {
            _console.WriteLine("NoahLINK Wireless Serial Number    : {0}", new object[] {
                    enumeratedDevice.DeviceInfo.SerialNumber
                });
        }

        /// <summary>
        /// Status 0 adds nothing after the progress; any other status ends the progress line and
        /// resets colour, then 1 prints Done!, a negative value prints a red Error!, and other
        /// positive values print nothing more.
        /// </summary>
        private void UpdateCallback(int percentage, int statusCode) {
            if (_hasIoPermission) {
                // A 30-cell bar drawn in reverse, so its solid part shrinks as the percentage
                // grows; without permission each call writes its own line instead.
                ProgressBar.ShowProgressBar(percentage, 30, true);
            } else {
                _console.WriteLine("{0}% completed", new object[] {
                        percentage
                    });
            }
            if (statusCode != 0) {
                _console.WriteLine();
                _console.WriteLine();
                _console.ResetColor();
            }
            if (statusCode == 1) {
                _console.WriteLine("Done!");
            } else {
                if (statusCode >= 0)
                    return;
                _console.SetForegroundColor(ConsoleColor.Red);
                _console.WriteLine("Error!");
            }
        }

    }

}
