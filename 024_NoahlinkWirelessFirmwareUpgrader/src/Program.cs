/*
 * Starts the upgrader as a single instance: it extracts bundled libraries, an executable and two
 * firmware files from embedded resources into the program's folder, installs exception handlers
 * and builds the main form. With the lone argument -s the form is never shown; the extracted files
 * are deleted and the form's exit code becomes the process exit code. A second instance only
 * broadcasts a window message and exits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Noahlink_Wireless_Firmware_Upgrader
{
    static class Program
    {
         /// <summary>
         /// Named system-wide mutex, requested as owned at creation; a second process cannot
         /// acquire it, which is how Main detects an already running instance.
         /// </summary>
         private static  Mutex mutex = new System.Threading.Mutex(true, "{8EFBA737-C614-4D41-8DD8-BB404104A5BA}");
        public static string location;
        internal static bool silent = false;
        public static string caption = "Noahlink Wireless Upgrader";

        /// <summary>
        /// Both firmware file names are appended to files in Main, so they are extracted and later
        /// deleted like the libraries.
        /// </summary>
        public static string previousFWfileName = "NoahLinkII.2.23.upd";
        public static string currentFWfileName = "NoahLinkII.2.24.upd";
        public static Assembly ExecutingAssembly = Assembly.GetExecutingAssembly();

        static List<string> files = new List<string> { "NoahD.exe", "Nibelung.CPD.dll", "Nibelung.Domain.dll", "NLog.dll", "ReSound.Nibelung.ATT.dll", "ReSound.Nibelung.Communication.Base.dll", "ReSound.Nibelung.Communication.dll", "ReSound.Nibelung.Core.dll", "ReSound.Nibelung.Device.dll", "ReSound.Nibelung.GAP.dll", "ReSound.Nibelung.GATT.dll", "ReSound.Nibelung.HCI.dll", "ReSound.Nibelung.L2CAP.dll", "ReSound.Nibelung.NoahLink.dll", "ReSound.Nibelung.SMP.dll", "ReSound.Nibelung.Updater.dll", "System.Threading.Tasks.Dataflow.dll" };
        /// <summary> 
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // A zero timeout makes the check non-blocking: it fails at once when another process
            // owns the mutex, sending control to the else branch.
            if (mutex.WaitOne(TimeSpan.Zero, true))
            {
                try
                {
                    if(log.IsDebugEnabled)
                    {
                        log.DebugFormat("Program.Main: Noahlink_Wireless_Firmware_Upgrader Start");
                    }

                    // Cuts the executable name off the path, e.g.
                    // C:\Tools\NoahlinkWirelessFirmwareUpgrader.exe gives C:\Tools\, so location +
                    // name forms a full path.
                    int i = ExecutingAssembly.Location.IndexOf("NoahlinkWirelessFirmwareUpgrader.exe");
                    location = ExecutingAssembly.Location.Remove(i, ExecutingAssembly.Location.Length - i);
                    string[] args = Environment.GetCommandLineArgs();
                    // Argument zero is the program path, so silent mode needs exactly one further
                    // argument equal to -s; any other form opens the window.
                    if (args.Length == 2)
                    {
                        if (args[1] == "-s")
                        {
                            log.DebugFormat("Program.Main: Running silent");
                            silent = true;
                        }
                    }
                    // Extraction runs before the handlers and the form are set up, so the files
                    // already exist when the form is constructed.
                    files.Add(previousFWfileName);
                    files.Add(currentFWfileName);
                    foreach (string f in files)
                    {
                        CreateFileFromResource(f);
                    }

                    Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
                    Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                    // Add the event handler for handling non-UI thread exceptions to the event. 
                    AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    int exitcode = 0;
                    // The constructor reports a result through exitcode, which only the silent
                    // branch uses.
                    NoahLinkWirelessUpgraderMainForm mainform = new NoahLinkWirelessUpgraderMainForm(out exitcode);
                    if (silent)
                    {
                        CleanUpFiles();
                        Environment.ExitCode = exitcode;
                    }
                    else
                    {
                        Application.Run(mainform);
                    }
                }
                catch (Exception e)
                {
                    // Any start-up failure lands here; silent runs clean up and exit with code 1,
                    // interactive runs show a message.
                    log.ErrorFormat("Program.Main: NoahLink wireless unhandled exception. {0}", e);
                    if (silent)
                    {
                        CleanUpFiles();
                        Environment.ExitCode = 1;
                    }
                    else
                    {
                        MessageBox.Show(NoahLinkWirelessUpgraderMainForm.GetText("Msg5"),
                            NoahLinkWirelessUpgraderMainForm.GetText("ProgramName"));
                    }
                }
            }
            else
            {
                // send our Win32 message to make the currently running instance
                // jump on top of all the other windows
                NativeMethods.PostMessage(
                    (IntPtr)NativeMethods.HWND_BROADCAST,
                    NativeMethods.WM_SHOWME123,
                    IntPtr.Zero,
                    IntPtr.Zero);
                // Exit silently
            }
        }

        /// <summary>
        /// Deletes each extracted file from location, skipping missing ones; a failed delete is
        /// traced and the loop continues with the next file.
        /// </summary>
        public static void CleanUpFiles()
        {
            // Forcing a collection and waiting for finalizers lets unreachable objects release
            // file handles that could block deletion.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            foreach (string f in files)
            {
                string s = location + f;
                if (File.Exists(s))
                {
                    File.SetAttributes(s, FileAttributes.Normal);
                    try
                    {
                        File.Delete(s);
                    }
                    catch(Exception ex)
                    {
                        Trace.WriteLine(ex);
                    }
                }
            }
        }
        /// <summary>
        /// Handles exceptions thrown on the UI thread: it logs and shows a message, after which the
        /// application keeps running.
        /// </summary>
        static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            log.ErrorFormat("Program.Application_ThreadException: NoahLink wireless unhandled exception. {0}", e);
            MessageBox.Show(NoahLinkWirelessUpgraderMainForm.GetText("Msg6"),
                NoahLinkWirelessUpgraderMainForm.GetText("ProgramName"));
            
        }
        /// <summary>
        /// Handles exceptions from other threads; it only logs and informs, since the runtime still
        /// terminates the process after this event.
        /// </summary>
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            log.ErrorFormat("Program.CurrentDomain_UnhandledException: NoahLink wireless unhandled exception. {0}", e);
            MessageBox.Show(NoahLinkWirelessUpgraderMainForm.GetText("Msg7"),
            NoahLinkWirelessUpgraderMainForm.GetText("ProgramName"));
            }
        /// <summary>
        /// Copies the embedded resource named by the namespace prefix plus resName to location +
        /// resName, returning true on success or when the file already exists, which is never
        /// overwritten; with doLog false, failures go only to Trace.
        /// </summary>
        public static bool CreateFileFromResource(string resName, bool doLog = true)
        {
            if (File.Exists(location + resName))
            {
                return true;
            }
            string nameSpace = "Noahlink_Wireless_Firmware_Upgrader.";
            Assembly _Assembly;
            _Assembly = Assembly.GetExecutingAssembly();

            try
            {
                // A missing resource yields a null stream, which makes the BinaryReader
                // constructor throw and sends control to the catch.
                Stream _InputStream = _Assembly.GetManifestResourceStream(nameSpace + resName);
                if (doLog && log.IsDebugEnabled)
                {
                    log.DebugFormat("NoahLinkWirelessUpgraderMainForm.CreateFileFromResource: {0}", location + resName);
                }

                using (BinaryReader _BinaryReader = new System.IO.BinaryReader(_InputStream))
                {
                    using (BinaryWriter _BinaryWriter = new BinaryWriter(new FileStream(location + resName, FileMode.Create)))
                    {
                        // Copies in 64 KB chunks until Read returns zero at end of stream.
                        byte[] buffer = new byte[65536]; ;
                        int length = _BinaryReader.Read(buffer, 0, buffer.Length);
                        while (length > 0)
                        {
                            _BinaryWriter.Write(buffer, 0, length);
                            length = _BinaryReader.Read(buffer, 0, buffer.Length);
                        }
                        _BinaryWriter.Flush();
                    }
                }
            }
            catch (Exception e)
            {
                if (!doLog)
                {
                    Trace.WriteLine(e);
                    return false;
                }
                else
                {
                    log.Error("NoahLinkWirelessUpgraderMainForm.btnDowngrade_Click: ", e);
                    if (silent)
                    {
                        return false;
                    }

                    MessageBox.Show("An error occurred when creating file from resource.",
                        NoahLinkWirelessUpgraderMainForm.GetText("ProgramName"));
                    return false;
                }                
            }
            return true;
        }
    }
}
