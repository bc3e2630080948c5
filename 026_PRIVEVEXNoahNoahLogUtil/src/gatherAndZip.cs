/*
 * Collects diagnostics into the tempFolder staging folder and zips them into NOAHLOG.zip under the
 * temp path. GatherAndZip runs the steps in order. ZipLogFiles creates the folder and copies the
 * log files, so it must come first. After it come the NoahLogUtil config copy, the installer
 * files, an Application event log CSV and a registry CSV. GetSubKeys fills the instance's
 * privevexKeys list, which GatherAndZip then writes out. ZipFolder and AddFileToZip pack the
 * folder, which is then deleted; the zip path is returned, or an empty string on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;

using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using log4net;
namespace PRIVEVEX.Noah.NoahLogUtil
{
    class gatherAndZip
    {
        /// <summary>
        /// Static, so every instance stages in the same folder; ZipLogFiles creates it, and it is
        /// deleted after a successful zip.
        /// </summary>
        private static string tempFolder = Path.Combine(Path.GetTempPath(), @"\NOAHLOG");
        /// <summary>
        /// Each item is one registry value line ending in a newline. The list is never cleared, so
        /// a second GatherAndZip on the same instance writes earlier lines again.
        /// </summary>
        public System.Collections.ArrayList privevexKeys = new System.Collections.ArrayList();


        public string GatherAndZip()
        {
            // LogFileDirectory must be set in the AppDomain data, otherwise ToString throws before
            // anything is gathered.
            string logFilesPath = System.AppDomain.CurrentDomain.GetData("LogFileDirectory").ToString();
            ZipLogFiles(logFilesPath, tempFolder);

            string pathNoahLogConfigFile = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"nl.tordeto\PRIVEVEX.NOAH3.LogUtil\NoahLogUtil.exe.config");

            //Add NoahLogUtil.exe.config
            if (File.Exists(pathNoahLogConfigFile))
            {
                // The whole file is read into one buffer sized to its length and written unchanged
                // at the staging folder's root.
                FileStream fsRead = new FileStream(pathNoahLogConfigFile, FileMode.Open);
                byte[] buffer = new byte[fsRead.Length];
                fsRead.Read(buffer, 0, buffer.Length);
                fsRead.Close();

                FileStream fsWrite = new FileStream(tempFolder + @"\NoahLogUtil.exe.config", FileMode.Create);
                fsWrite.Write(buffer, 0, buffer.Length);
                fsWrite.Close();
            }
            CopyInstallerFiles(tempFolder);

            // First throws when no log has the display name Application; the catch below then
            // skips the CSV.
            IEnumerable<EventLog> logEvents = from p in EventLog.GetEventLogs() where p.LogDisplayName == "Application" select p;

            // Any failure here leaves a partial CSV and goes on with the registry step.
            try
            {
                EventLog applicationLog = logEvents.First();
                string applicationLogPath = Path.Combine(tempFolder, "ApplicationLog.csv");
                string applicationLogHeaders = "EventType, Seq No, Created On, Source, Detail" + Environment.NewLine;

                File.AppendAllText(applicationLogPath, applicationLogHeaders);
                foreach (EventLogEntry entry in applicationLog.Entries)
                {
                    // Each row holds type, index, date-time, source and the quoted message. Double
                    // quotes are stripped from the message so it cannot close its field early. For
                    // example, an Error entry at index 42 from source App with message Say "hi"
                    // becomes ERROR,42,<date>-<time>,App,"Say hi".
                    string entryString = string.Format("{0},{1},{2},{3},\"{4}\"{5}", 
                        GetEventType(entry.EntryType)
                        , entry.Index
                        ,entry.TimeWritten.Date.ToShortDateString() + "-"+ entry.TimeWritten.ToShortTimeString()
                        , entry.Source
                        , entry.Message.Replace("\"",string.Empty)
                        ,Environment.NewLine);
                    File.AppendAllText(applicationLogPath, entryString);
                }

            }
            catch { }
            
            string userRegPath = @"SOFTWARE\PRIVEVEX";
            // OpenSubKey returns null if the key is missing; the registry walk is then skipped.
            RegistryKey userKey = Registry.LocalMachine.OpenSubKey(userRegPath);
            if (userKey != null) this.GetSubKeys(userKey);
            // The header is written even when no keys were found, giving a header-only CSV.
            string PRIVEVEXRegLogs = Path.Combine(tempFolder, "RegistryKeys.csv");
            string PRIVEVEXRegHeader = "Key Name,Key Values" + Environment.NewLine;
            File.AppendAllText(PRIVEVEXRegLogs, PRIVEVEXRegHeader); 
            foreach(string HIMSAKEY in privevexKeys)
            {
                File.AppendAllText(PRIVEVEXRegLogs, HIMSAKEY);
            }
            
            try
            {
                var pathString = Path.Combine(Path.GetTempPath(),"NOAHLOG.zip");

                // A zip left from an earlier run is removed first.
                if (File.Exists(pathString)) File.Delete(pathString);
                ZipOutputStream zipOutputStream = new ZipOutputStream(File.Create(pathString));
                // Root and current folder start equal, so entry names are relative to the staging
                // folder.
                ZipFolder(tempFolder, tempFolder, zipOutputStream);
                zipOutputStream.Close();

                // Reached only when zipping succeeded. If it fails, the catch returns empty and
                // the staging folder stays, so a later run appends its CSV rows after the old
                // ones.
                Directory.Delete(tempFolder, true);
                return pathString;

            }
            catch
            {
                return string.Empty;
            }

        }

        /// <summary>
        /// An existing staging folder is reused without clearing it.
        /// </summary>
        private static void ZipLogFiles(string sourcePath, string targetPath)
        {
            // A plain file at the staging path would make CreateDirectory fail, so it is removed
            // first.
            if (File.Exists(targetPath))
                File.Delete(targetPath);
            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }
            // Copies the files at the top of the log folder; they are read with the same sharing
            // as AddFileToZip, so a log a logger still has open is copied too.
            foreach (string file in Directory.GetFiles(sourcePath))
            {
                using (FileStream source = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                using (FileStream target = File.Create(Path.Combine(targetPath, Path.GetFileName(file))))
                {
                    source.CopyTo(target);
                }
            }
        }

        /// <summary>
        /// Recurses into subfolders first, so their files are written before those of the current
        /// folder.
        /// </summary>
        private static void ZipFolder(string RootFolder, string CurrentFolder, ZipOutputStream zStream)
        {
            string[] SubFolders = Directory.GetDirectories(CurrentFolder);
            foreach (string Folder in SubFolders)
                ZipFolder(RootFolder, Folder, zStream);

            // For the root folder the prefix is empty and becomes "/" after the steps below.
            // AddFileToZip treats "/" as no prefix, so root files are stored under their bare
            // names.
            string relativePath = CurrentFolder.Substring(RootFolder.Length);
            if (relativePath.Length > 1)
                relativePath += Path.DirectorySeparatorChar;
                relativePath += "\\";
            relativePath = relativePath.Replace(@"\", "/");

            //Zip the files
            string[] filenames = Directory.GetFiles(CurrentFolder);

            foreach (string file in filenames)
                AddFileToZip(zStream, relativePath, file);
        }

        /// <summary>
        /// PutNextEntry runs before the file is opened, so a file that cannot be read still leaves
        /// an empty entry. The error is logged and zipping continues with the next file.
        /// </summary>
        private static void AddFileToZip(ZipOutputStream zStream, String relativePath, string file)
        {
            try
            {
                byte[] buffer = new byte[4096];
                string fileRelativePath = (relativePath.Length >1 ?relativePath:String.Empty) + Path.GetFileName(file);
                ZipEntry entry = new ZipEntry(fileRelativePath);
                // Entries get the current time, not the file's own timestamp.
                entry.DateTime = DateTime.Now;

                zStream.PutNextEntry(entry);

                using (FileStream fs = File.Open(file,FileMode.Open, FileAccess.Read, FileShare.ReadWrite|FileShare.Delete))
                {
                    int sourceBytes;
                    do
                    {
                        sourceBytes = fs.Read(buffer, 0, buffer.Length);
                        zStream.Write(buffer, 0, sourceBytes);
                    } while (sourceBytes > 0);
                }
            
            
            }
            catch(Exception exFileLock)
            {
                ILog log = LogManager.GetLogger(typeof(gatherAndZip));
                if (file != null) log.Error("File :" + file + "is locked");
                log.Error(exFileLock.Message);
            }

        }
        /// <summary>
        /// Copies the files directly in the folder named by the InstallerPath value under
        /// SOFTWARE\PRIVEVEX\NOAH into the staging folder, overwriting same-named files; any
        /// failure while copying is swallowed.
        /// </summary>
        private static  void CopyInstallerFiles(string tempFolder)
        { //From the registry get InstallerPath

            bool modified;
            RegistryKey g_localMachine = Registry.LocalMachine;
            g_localMachine.GetAccessControl().ModifyAccessRule(AccessControlModification.Set,
                                                               new RegistryAccessRule(Environment.UserName,
                                                                                      RegistryRights.FullControl,
                                                                                      AccessControlType.Allow),
                                                               out modified);
            if (g_localMachine.OpenSubKey("SOFTWARE\\PRIVEVEX\\NOAH") == null) return;
            g_localMachine.OpenSubKey("SOFTWARE\\PRIVEVEX\\NOAH")
                          .GetAccessControl()
                          .ModifyAccessRule(AccessControlModification.Set,
                                            new RegistryAccessRule(Environment.UserName,
                                                                   RegistryRights.FullControl, AccessControlType.Allow),
                                            out modified);
            string installPath = "";
            try
            {

                // A value that is not a string makes the cast throw, which the catch swallows; a
                // missing value gives null and skips the copy.
                installPath = (string)Registry.LocalMachine.OpenSubKey("SOFTWARE\\PRIVEVEX\\NOAH").GetValue("InstallerPath");

                if (!string.IsNullOrEmpty(installPath))
                {
                    if (Directory.Exists(tempFolder + @"\"))
                    {
                        string[] installerFiles = Directory.GetFiles(installPath);
                        foreach (var file in installerFiles)
                        {
                            File.Copy(file, tempFolder + @"\" + Path.GetFileName(file), true);
                        }
                    }

                }


            }
            catch (Exception e)
            {
            }
            finally
            {
                g_localMachine.GetAccessControl().ModifyAccessRule(AccessControlModification.Set,
                                                                   new RegistryAccessRule(Environment.UserName,
                                                                                          RegistryRights.FullControl,
                                                                                          AccessControlType.Allow),
                                                                   out modified);
                g_localMachine.OpenSubKey("SOFTWARE\\PRIVEVEX\\NOAH")
                              .GetAccessControl()
                              .ModifyAccessRule(AccessControlModification.Set,
                                                new RegistryAccessRule(Environment.UserName,
                                                                       RegistryRights.WriteKey,
                                                                       AccessControlType.Allow),
                                                out modified);
            }
        }
        /// <summary>
        /// Information maps to INFO, Error to ERROR and Warning to WARNING; every other type, such
        /// as the audit types, falls back to INFO.
        /// </summary>
        private string GetEventType(EventLogEntryType eventLogType)
        {
            string type = "INFO";
            switch(eventLogType)
            {
                case EventLogEntryType.Information:
                    type = "INFO";
                    break;
                case EventLogEntryType.Error:
                    type = "ERROR";
                    break;
                case EventLogEntryType.Warning:
                    type = "WARNING";
                    break;
            }
            return type;
        }
        /// <summary>
        /// Walks the registry tree depth-first. A subkey whose name contains LOGUTIL or LOGGING, in
        /// any case, has its values recorded and is not descended into; every other subkey is
        /// searched recursively. For a subkey NoahLogUtil with values Level=DEBUG and Dir=Logs, it
        /// adds NoahLogUtil{Level=DEBUG} and then ,NoahLogUtil{Dir=Logs}; the leading comma puts
        /// later values in the CSV's second column.
        /// </summary>
        private void GetSubKeys(RegistryKey SubKey)
        {

            foreach (string itemName in SubKey.GetSubKeyNames())
            {
                // A failure in one subkey, including one thrown by a deeper recursive call, drops
                // that subkey's remaining values and moves on to the next sibling.
                try
                {
                        if (itemName.ToUpper().Contains("LOGUTIL") || itemName.ToUpper().Contains("LOGGING"))
                        {
                            int count = 0;
                            foreach (string val in SubKey.OpenSubKey(itemName).GetValueNames())
                            {
                                string key = SubKey.OpenSubKey(itemName).GetValue(val).ToString();

                                if (count > 0)
                                {
                                    privevexKeys.Add("," + itemName + "{" + val + "=" + key + "}" + Environment.NewLine);
                                }
                                else
                                {
                                    privevexKeys.Add(itemName + "{" + val + "=" + key + "}" + Environment.NewLine);
                                }

                                count++;
                            }
                        }
                        else
                        {
                            GetSubKeys(SubKey.OpenSubKey(itemName));
                        }
                }
                catch (Exception e)
                {
                }
            }


        }
    }
}
