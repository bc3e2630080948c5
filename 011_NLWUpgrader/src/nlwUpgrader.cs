/*
 * Extracts a firmware upgrader executable from this assembly's manifest resources into a fresh
 * temp folder, runs it and waits for it, then removes the folder. Main turns an optional -s switch
 * into the shared silent flag and then calls CreateUniqueTempDirectory first, because that call
 * sets the shared location that CreateFileFromResource and RunExeAndWait build their paths from.
 * The exit code is 0 after a completed run, 1 when extraction fails, and -1 when the child can't
 * be started. A failed folder removal overrides any of these with 1.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace NLWUpgrader
{
    class NLWUpgrader
    {
        private static string     location;
        private static bool       silent;
        /// <summary>
        /// A fresh GUID-named folder under the user's temp path means an earlier run's leftovers
        /// are never reused. The stored path ends in a directory separator because callers append
        /// file names directly.
        /// </summary>
        private static void CreateUniqueTempDirectory()
        {
            // Get a unique directory name.
            string direName = Path.GetFullPath( Path.Combine( Path.GetTempPath(), Guid.NewGuid().ToString()) );

            // Create the directory.
            Directory.CreateDirectory(direName);

            location = direName + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Replaces any existing copy, then streams the resource into location in 64 KB chunks. Any
        /// failure is logged and returned as false, including a missing resource, whose null stream
        /// makes the BinaryReader constructor throw.
        /// </summary>
        public static bool CreateFileFromResource(string resName)
        {
            // Manifest resource names are looked up as this prefix plus resName, so x becomes
            // NLWUpgrader.x.
            string name = "NLWUpgrader" + ".";
            Assembly m_ExecutingAssembly = Assembly.GetExecutingAssembly();
            try
            {
                if (File.Exists(location + resName)) File.Delete(location + resName);
                using (BinaryReader reader = new BinaryReader(m_ExecutingAssembly.GetManifestResourceStream(name + resName)))
                {
                    using (BinaryWriter writer = new BinaryWriter(new FileStream(location + resName, FileMode.Create)))
                    {
                        byte[] buffer = new Byte[65536];
                        int bytesRead = reader.Read(buffer, 0, buffer.Length);
                        // Read returns 0 only at end of stream, and a short read writes just
                        // bytesRead bytes.
                        while (bytesRead > 0)
                        {
                            writer.Write(buffer, 0, bytesRead);
                            bytesRead = reader.Read(buffer, 0, buffer.Length);
                        }
                        writer.Flush();
                    }
                }
            }
            catch (Exception exc)
            {
                log.ErrorFormat("NLWUpgrader.CreateFileFromResource: Error extracting the upgrader. The program can't run. {0}", exc.Message);
                return false;
            }
            return  true;
        }

        /// <summary>
        /// Returns -1 only when no process could be started. The child's own exit
        /// code is not read, so a finished run always gives 0.
        /// </summary>
        static int   RunExeAndWait()
        {
            Process        newProc;
            // Run the application
            newProc = new Process();
            newProc.StartInfo.FileName = location+"NoahlinkWirelessFirmwareUpgrader.exe";
            // Silent mode passes -s on to the child and hides both its window and the error
            // dialog.
            if (silent)
            {
                newProc.StartInfo.Arguments   = "-s";
                newProc.StartInfo.ErrorDialog = false;
                newProc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            }
            else
            {
                newProc.StartInfo.Arguments = "";
                newProc.StartInfo.ErrorDialog = true;
                newProc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            }
            bool started;
            try
            {
                started = newProc.Start();
            }
            catch (Exception exc)
            {
                log.ErrorFormat("NLWUpgrader.RunExeAndWait: Error starting the upgrader. {0}", exc.Message);
                started = false;
            }
            // Start returning false and Start throwing both end up as -1.
            if (!started)
            {                
                return -1;
            }
            // Blocking here keeps Main's cleanup from starting while the extracted executable is
            // still running.
            newProc.WaitForExit();
            return 0;
        }

        private static void Main(string[] args)
        {
            int			 retValue = 0;

            // Only a single argument of exactly -s enables silent mode; any other argument list
            // runs interactively.
            if (args.Length == 1 && args[0] == "-s")
            {
                silent = true;
            }

            try
            {
                // The first log call triggers log's static setup. A failure there is printed to
                // the console and rethrown, which ends the program before any temp folder exists.
                log.DebugFormat("NLWUpgrader.Main: Version = {0} Silent = {1}",
                        Assembly.GetExecutingAssembly().GetName().Version,
                        silent);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }

            CreateUniqueTempDirectory();
            log.DebugFormat("NLWUpgrader.Main: Directory for running firmware upgrader = {0}", location);

            if (CreateFileFromResource("NoahlinkWirelessFirmwareUpgrader.exe"))
            {
                retValue = RunExeAndWait();
            }
            else
            {
                retValue = 1;
            }

			System.Threading.Thread.Sleep(5000);

			DirectoryInfo di = new DirectoryInfo(location);
			// Each file that fails to delete is logged and skipped. A file left behind makes the
			// non-recursive Directory.Delete throw, which sets the exit code to 1.
			foreach (FileInfo file in di.GetFiles())
			{
				try
				{
					file.Delete();
				}
				catch (System.Exception exc)
				{
					log.ErrorFormat("NLWUpgrader.Main: Error delete file {0} delete {1} message ", file.Name, exc.Message);
				}
			}

			try
			{
				Directory.Delete(location);
			}
			catch (System.Exception exc)
			{
				log.ErrorFormat("NLWUpgrader.Main: Error Directory {0} delete {1} message ", location, exc.Message);
				retValue = 1;
			}
            // Since Main returns void, this value becomes the process exit code.
            Environment.ExitCode = retValue;
            log.DebugFormat("NLWUpgrader.Main: Exitcode = {0}", retValue);
        }
    }
}
