/*
 * Entry point: checks for unrestricted UI permission, runs FirmwareDowngrader with the result, and
 * turns any escaping exception into a logged error, a console report and exit code -1.
 */
using System;
using System.Security.Permissions;
using NLog;

namespace CPD.Downgrader {

    public class Program {

        private static bool _hasIoPermission;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static int Main(string[] args) {
            try {
                _hasIoPermission = HasIOPermission();
                var firmwareDowngrader = new FirmwareDowngrader(_hasIoPermission);
                return firmwareDowngrader.Run(args);
            }
            catch (Exception exception) {
                Logger.Error(exception, exception.Message);
                if (_hasIoPermission)
                    Console.ForegroundColor = ConsoleColor.Red;
                // Prints the message and then the full exception with its stack trace; colour is
                // used only with permission.
                Console.WriteLine("ERROR: {0}", exception.Message);
                Console.WriteLine(exception);
                if (_hasIoPermission)
                    Console.ResetColor();
                return -1;
            }
        }

        /// <summary>
        /// Returns false both when the check reports restricted and when it throws.
        /// </summary>
        private static bool HasIOPermission() {
            try {
                var uiPermission = new UIPermission(PermissionState.Unrestricted);
                return uiPermission.IsUnrestricted();
            } catch (Exception) {
                return false;
            }
        }

    }

}
