/*
 * Runs a full maintenance pass. If asked, it stops DBAccessService_PRIVEVEX, then backs up the
 * database files and a text dump of the tables into a new timestamped folder. It runs the user,
 * session/action and patient repairers over one ISQLAccess, restarts the service, and shows the
 * collected actions and errors in MainWindow. Window updates go through the window's Dispatcher.
 * With a null window the pass runs with no UI output and the service is neither stopped nor
 * restarted. It also sets up log4net with a rolling file appender and a memory appender, and can
 * redirect the first root appender to another folder.
 */
using PRIVEVEX.Noah.NoahSystemDBMaintenance.DataAccess;
using PRIVEVEX.Common.Classes;
using System.Collections.Generic;
using System;
using PRIVEVEX.Noah.NoahSystemDBMaintenance.Classes;
using System.IO;
using System.Windows.Input;
using System.Windows.Threading;
using System.ServiceProcess;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using log4net.Layout;
using System.Windows;

[assembly: log4net.Config.XmlConfigurator(Watch = true)]
namespace PRIVEVEX.Noah.NoahSystemDBMaintenance.Repairers
{
    public static class Repairers
    {
        /// <summary>
        /// Points the first root appender at NoahSystemDBMaintenance.log inside path. The root must
        /// already hold a FileAppender at index 0, otherwise the indexer or the cast throws.
        /// </summary>
        public static void SetLogFilePath(string path)
        {
            var hierarchy = (Hierarchy)LogManager.GetRepository();
            var fileAppender = (FileAppender)hierarchy.Root.Appenders[0];
            // path is joined with a single backslash, so C:\Logs becomes
            // C:\Logs\NoahSystemDBMaintenance.log; a path that already ends in a backslash gives a
            // doubled one.
            fileAppender.File = $@"{path}\NoahSystemDBMaintenance.log";
            // The new File value takes effect only when ActivateOptions reopens the appender.
            fileAppender.ActivateOptions();
        }

        /// <summary>
        /// Adds a rolling file appender and a memory appender to the root logger and sets the root
        /// level to Info, so Debug events are dropped. Each call adds another pair of appenders.
        /// </summary>
        public static void InitLogging(string logFilePath)
        {
            var hierarchy = (Hierarchy)LogManager.GetRepository();

            PatternLayout patternLayout = new PatternLayout();
            patternLayout.ConversionPattern = "%date [%thread] %-5level %logger [%property{NDC}] - %message%newline";
            patternLayout.ActivateOptions();

            RollingFileAppender roller = new RollingFileAppender();
            // The log file starts fresh instead of being appended to. Past 10MB it rolls over,
            // keeping at most five older files.
            roller.AppendToFile = false;
            roller.File = logFilePath;
            roller.Layout = patternLayout;
            roller.MaxSizeRollBackups = 5;
            roller.MaximumFileSize = "10MB";
            roller.RollingStyle = RollingFileAppender.RollingMode.Size;
            roller.StaticLogFileName = false;
            roller.Name = "RollingLogFileAppender";
            roller.ActivateOptions();
            hierarchy.Root.AddAppender(roller);

            // Keeps logged events in memory alongside the file output.
            MemoryAppender memory = new MemoryAppender();
            memory.ActivateOptions();
            hierarchy.Root.AddAppender(memory);

            hierarchy.Root.Level = log4net.Core.Level.Info;
            // Marks the repository as configured so log4net writes through the appenders added
            // here.
            hierarchy.Configured = true;
        }

        /// <summary>
        /// Zips the file and deletes the unzipped copy only when Files.ZipFile reports success;
        /// otherwise the copy stays in place.
        /// </summary>
        private static void ZipBackupFile(string fileToBeZippedPath, out string zippedFilePath, bool includeFastViews)
        {
            if(Files.ZipFile(fileToBeZippedPath, out zippedFilePath))
            {
                if (File.Exists(fileToBeZippedPath))
                    File.Delete(fileToBeZippedPath);
            }
        }

        /// <summary>
        /// Copies srcPath+file into backupPath and zips that copy, leaving the source untouched.
        /// srcPath is concatenated directly, so it must end with a separator, as C:\NoahDB\DATA\
        /// does. File.Copy does not overwrite, so an existing target file throws.
        /// </summary>
        private static void CopyFileAndZip(string srcPath, string file, bool includeFastViews, string backupPath)
        {
            // copy
            File.Copy($@"{srcPath}{file}", Path.Combine(backupPath, file));
            // zip and delete orig
            string zippedDBBackupPath;
            ZipBackupFile(Path.Combine(backupPath, file), out zippedDBBackupPath, includeFastViews);
        }

        /// <summary>
        /// Creates a folder under C:\Noah\backup named from the current local time. The parts are
        /// not zero-padded, so a time of 9:05:07 adds 957 after the underscore.
        /// </summary>
        private static string MakeBackupDir()
        {
            var dt = DateTime.Now;
            var timestamp = $@"{dt.Year}{dt.Month}{dt.Day}_{dt.Hour}{dt.Minute}{dt.Second}";
            var newDir = $@"C:\Noah\backup\{timestamp}";
            Directory.CreateDirectory(newDir);
            return newDir;
        }

        /// <summary>
        /// Starts the service if it is not already Running and reports in wasRunning whether it
        /// ended up Running. Exceptions, including a WaitForStatus timeout, are written to the
        /// console and leave wasRunning false.
        /// </summary>
        public static void StartService(string serviceName, int timeoutMilliseconds, out bool wasRunning)
        {
            wasRunning = false;
            ServiceController service = new ServiceController(serviceName);
            try
            {
                service.Refresh();
                var status = service.Status;
                // A service that is already running is left alone and counts as running.
                if(status != ServiceControllerStatus.Running)
                {
                    var timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, timeout);
                    var dt = DateTime.Now;
                    var counter = 0.0;
                    // This loop runs only when the status read before Start was Stopped. It
                    // re-reads the status until it changes or 3 × timeoutMilliseconds / 1000
                    // seconds pass, which is 90 seconds for 30000. For any other earlier status,
                    // status keeps that old value and wasRunning stays false.
                    while (status == ServiceControllerStatus.Stopped)
                    {
                        System.Threading.Thread.Yield();
                        counter = (DateTime.Now - dt).TotalSeconds;
                        // Integer division: with 30000 ms, 90000 / 1000 gives 90; with 500 ms,
                        // 1500 / 1000 gives 1.
                        if (counter > 3 * timeoutMilliseconds / 1000)
                        {
                            wasRunning = false;
                            break;
                        }
                        service.Refresh();
                        status = service.Status;
                    }
                    if (status == ServiceControllerStatus.Running)
                        wasRunning = true;                   
                }
                else
                {
                    wasRunning = true;                    
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// WaitForStatus throws on timeout, leaving wasStopped false. Only the Stopped state is
        /// waited for, so a quick stop is not missed.
        /// </summary>
        public static void StopService(string serviceName, int timeoutMilliseconds, out bool wasStopped)
        {
            wasStopped = false;
            ServiceController service = new ServiceController(serviceName);
            try
            {
                var timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                // Stop throws when the service does not exist or cannot be stopped; the catch then
                // leaves wasStopped false.
                service.Stop();
                service.Refresh();
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                wasStopped = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Copies the database's data and log files from C:\NoahDB\DATA\ into a new timestamped
        /// folder, each ending up as a zip, then writes a text dump of the tables there.
        /// </summary>
        private static void BackupFiles()
        {
            var backupPath = Repairers.MakeBackupDir();
            // copy and zip   
            CopyFileAndZip(@"C:\NoahDB\DATA\", "NoahII_1.0_Data.mdf", false, backupPath);
            CopyFileAndZip(@"C:\NoahDB\DATA\", "NoahII_1.0_Log.ldf", false, backupPath);
            // make text DB dump of each Table
            SQLServerAccess.TextDBDumpTables(backupPath);
        }

        /// <summary>
        /// Same as the overload above, except that the window is passed on to the text dump.
        /// </summary>
        private static void BackupFiles(MainWindow window)
        {
            var backupPath = Repairers.MakeBackupDir();
            // copy and zip   
            CopyFileAndZip(@"C:\NoahDB\DATA\", "NoahII_1.0_Data.mdf", false, backupPath);
            CopyFileAndZip(@"C:\NoahDB\DATA\", "NoahII_1.0_Log.ldf", false, backupPath);
            // make text DB dump of each Table
            SQLServerAccess.TextDBDumpTables(backupPath, window);
        }

        /// <summary>
        /// Replaces the results text rather than appending to it. Dispatcher.Invoke blocks until
        /// the UI thread has run the update, so messages appear in call order. A null window makes
        /// this a no-op.
        /// </summary>
        private static void UpdateTextBox(MainWindow window, string text)
        {
            if (window != null)
            {
                window.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    window.txtResults.Text = text;
                }));
            }
        }

        /// <summary>
        /// Switches the three action buttons and the auto-stop checkbox together, so none of them
        /// can be clicked while a pass runs.
        /// </summary>
        private static void SetButtonsEnabledState(MainWindow window, bool enabled)
        {
            if (window != null)
            {
                window.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    window.btnRepairDB.IsEnabled = enabled;
                    window.btnReverseEngineering.IsEnabled = enabled;
                    window.btnBackupDBAndFiles.IsEnabled = enabled;
                    window.chkAutoStopAndRestartNoah.IsEnabled = enabled;
                }));
            }
        }

        /// <summary>
        /// Stops the service (if requested), backs up, repairs users, then sessions and actions,
        /// then patients, then restarts the service and shows the results. A failed backup is shown
        /// among the errors, and no repair runs.
        /// </summary>
        public static void Repair(ISQLAccess SQLAccess, ref List<string> Actions, ref List<string> Errors, MainWindow window = null)
        {
            // Wait is only a default; the dispatcher call replaces it with the window's current
            // cursor, which the results step restores at the end.
            var cursor = Cursors.Wait;
            if (window != null)
            {
                window.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    cursor = window.Cursor;
                    window.Cursor = Cursors.Wait;
                }));
            }

            // first stop DBAccessService_PRIVEVEX
            var serviceWasStopped = false;
            // The checkbox is read directly, not through the dispatcher, so with a window this
            // overload must be called on the UI thread.
            if (window != null && window.chkAutoStopAndRestartNoah.IsChecked == true)
            {
                // Set before the stop is tried, so finally attempts the restart even when stopping
                // failed.
                serviceWasStopped = true;
                UpdateTextBox(window, ">>> Stopping DBAccessService_PRIVEVEX...");
                Repairers.StopService("DBAccessService_PRIVEVEX", 30000, out bool serviceWasStopped2);
                if (serviceWasStopped2) UpdateTextBox(window, ">>> DBAccessService_PRIVEVEX has been stopped.");
                else UpdateTextBox(window, ">>> WARNING - DBAccessService_PRIVEVEX could not be stopped. Repairs likely to fail. If Noah is running, please stop it manually.");
            }

            // disable buttons
            SetButtonsEnabledState(window, false);

            UpdateTextBox(window, ">>> Backing up Files (copy, zip and text-DB dump)...");

            // Do File Backups
            var backedUp = false;
            try
            {
                // A failure anywhere in copying, zipping or dumping lands in the catch, and
                // backedUp stays false.
                Repairers.BackupFiles(window);
                backedUp = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($@"    File Backup error: {ex.Message}");
                Errors.Add($@"File Backup error: {ex.Message} - no repairs were made.");
            }
            finally
            {
                UpdateTextBox(window, ">>> Repairing DB...");
            }

            // Do Repairs
            var patRepairer = new PatientRepairer(SQLAccess);
            var sessionAndActionRepairer = new SessionAndActionRepairer(SQLAccess);
            var userRepairer = new UserRepairer(SQLAccess);
            try
            {
                // Without a backup nothing is repaired; the service is restarted and the error shown.
                if (!backedUp)
                    return;
                UpdateTextBox(window, ">>> Repairing User table");
                userRepairer.Repair(ref Actions, ref Errors);
                UpdateTextBox(window, ">>> Repairing Session and Action tables");
                sessionAndActionRepairer.Repair(ref Actions, ref Errors);
                UpdateTextBox(window, ">>> Repairing Patient tables");
                patRepairer.Repair(ref Actions, ref Errors);
            }
            catch (Exception ex)
            {
                Console.Write(">>>>> exception on repair thread");
                Console.Write(ex.ToString());
                // When a window is present, this exception text is shown and then replaced by the
                // results summary written in finally.
                UpdateTextBox(window, ex.ToString());
            }
            finally
            {
                // start DBAccessService_PRIVEVEX service again
                if (serviceWasStopped)
                {
                    UpdateTextBox(window, ">>> Repairs done, restarting DBAccessService_PRIVEVEX...");
                    // serviceWasStopped2 receives StartService's wasRunning result here, so true
                    // means the service is running again.
                    Repairers.StartService("DBAccessService_PRIVEVEX", 30000, out bool serviceWasStopped2);
                    if (serviceWasStopped2) UpdateTextBox(window, ">>> DBAccessService_PRIVEVEX has been restarted.");
                    else UpdateTextBox(window, ">>> WARNING - DBAccessService_PRIVEVEX could not be restarted. Please restart it manually!");
                }
                if (window != null)
                {
                    // Locals are used because C# does not allow ref parameters inside the
                    // anonymous method below; they refer to the same lists.
                    var actionsMade = Actions;
                    var errorsFound = Errors;
                    window.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate ()
                    {
                        // Example: Actions holding PatientData and no errors give ' Repairs
                        // made:', a blank line, 'PatientData ', two blank lines, then ' Errors:'
                        // and a blank line.
                        string resultsText = "";
                        resultsText += " Repairs made: \r\n\r\n";
                        foreach (var action in actionsMade)
                        {
                            resultsText += $"{action} \r\n";
                        }
                        resultsText += "\r\n\r\n";
                        resultsText += " Errors: \r\n\r\n";
                        foreach (var error in errorsFound)
                        {
                            resultsText += $"{error} \r\n";
                        }
                        window.txtResults.Text = resultsText;
                        window.Cursor = cursor;
                    }));
                }

                // enable buttons
                SetButtonsEnabledState(window, true);
            }
        }

        /// <summary>
        /// Same sequence as Repair, meant to be started off the UI thread; every window access
        /// goes through the dispatcher.
        /// </summary>
        public static void RepairThread(ISQLAccess SQLAccess, ref List<string> Actions, ref List<string> Errors, MainWindow window = null)
        {
            // Same defaults as in Repair. The checkbox state is captured inside the delegate, and
            // Invoke returns only after the delegate has run, so autoStop is set before it is
            // tested.
            var cursor = Cursors.Wait;
            var autoStop = false;
            if (window != null)
            {
                window.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    cursor = window.Cursor;
                    window.Cursor = Cursors.Wait;
                    autoStop = window.chkAutoStopAndRestartNoah.IsChecked == true;
                }));
            }

            // first stop DBAccessService_PRIVEVEX
            var serviceWasStopped = false;
            // The checkbox state was read on the UI thread above.
            if (window != null && autoStop)
            {
                serviceWasStopped = true;
                UpdateTextBox(window, ">>> Stopping DBAccessService_PRIVEVEX...");
                Repairers.StopService("DBAccessService_PRIVEVEX", 30000, out bool serviceWasStopped2);
                if (serviceWasStopped2) UpdateTextBox(window, ">>> DBAccessService_PRIVEVEX has been stopped.");
                else UpdateTextBox(window, ">>> WARNING - DBAccessService_PRIVEVEX could not be stopped. Repairs likely to fail. If Noah is running, please stop it manually.");
            }
                       
            // disable buttons
            SetButtonsEnabledState(window, false);

            UpdateTextBox(window, ">>> Backing up Files (copy, zip and text-DB dump)...");

            // Do File Backups
            var backedUp = false;
            try
            {
                Repairers.BackupFiles(window);
                backedUp = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($@"    File Backup error: {ex.Message}");
                Errors.Add($@"File Backup error: {ex.Message} - no repairs were made.");
            }
            finally
            {
                UpdateTextBox(window, ">>> Repairing DB...");
            }

            // Do Repairs
            var patRepairer = new PatientRepairer(SQLAccess);
            var sessionAndActionRepairer = new SessionAndActionRepairer(SQLAccess);
            var userRepairer = new UserRepairer(SQLAccess);
            try
            {
                // Without a backup nothing is repaired; the service is restarted and the error shown.
                if (!backedUp)
                    return;
                UpdateTextBox(window, ">>> Repairing User table");
                userRepairer.Repair(ref Actions, ref Errors);
                UpdateTextBox(window, ">>> Repairing Session and Action tables");
                sessionAndActionRepairer.Repair(ref Actions, ref Errors);
                UpdateTextBox(window, ">>> Repairing Patient tables");
                patRepairer.Repair(ref Actions, ref Errors);
            }
            catch (Exception ex)
            {
                Console.Write(">>>>> exception on repair thread");
                Console.Write(ex.ToString());
                UpdateTextBox(window, ex.ToString());
            }
            finally
            {
                // start DBAccessService_PRIVEVEX service again
                if (serviceWasStopped)
                {
                    UpdateTextBox(window, ">>> Repairs done, restarting DBAccessService_PRIVEVEX...");
                    // true here means the service is Running again.
                    Repairers.StartService("DBAccessService_PRIVEVEX", 30000, out bool serviceWasStopped2);
                    if (serviceWasStopped2) UpdateTextBox(window, ">>> DBAccessService_PRIVEVEX has been restarted.");
                    else UpdateTextBox(window, ">>> WARNING - DBAccessService_PRIVEVEX could not be restarted. Please restart it manually!");

                }
                if (window != null)
                {
                    // Locals again, because the ref parameters cannot be captured by the delegate.
                    var actionsMade = Actions;
                    var errorsFound = Errors;
                    window.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate ()
                    {
                        string resultsText = "";
                        resultsText += " Repairs made: \r\n\r\n";
                        foreach (var action in actionsMade)
                        {
                            resultsText += $"{action} \r\n";
                        }
                        resultsText += "\r\n\r\n";
                        resultsText += " Errors: \r\n\r\n";
                        foreach (var error in errorsFound)
                        {
                            resultsText += $"{error} \r\n";
                        }
                        window.txtResults.Text = resultsText;
                        // Restores the cursor saved at the start.
                        window.Cursor = cursor;
                    }));
                }

                // enable buttons
                SetButtonsEnabledState(window, true);
            }
        }
    }
}
