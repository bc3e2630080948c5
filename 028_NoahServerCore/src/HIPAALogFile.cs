/*
 * Implements the INoah4HIPAALog calls over plain text files. It reads the settings on every call,
 * so a changed file name, archive folder or limit applies to the next call. One lock per instance
 * guards all file work and the size-check counter. Every read goes through Read and every write
 * through ToXml, so adding, deleting, backing up, restoring and reading archives all share one
 * record format.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CoreUtil;
using NoahDataInterfaces;
using log4net;

namespace NoahServerCore
{
    /// <summary>
    /// The server's own HIPAA log, where the server settings say: one XML element a record, a line
    /// each, in the file that HIPAALogInterface names (none while it is empty: the temporary
    /// disable clears it). Every HipaaLogFileSizeCheckCounter-th record checks the file's size;
    /// past HipaaLogMaxFileSizeKb the file moves into the folder HipaaLogArchivePath, named with
    /// the time of the move.
    /// </summary>
    public class HIPAALogFile : INoah4HIPAALog
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(HIPAALogFile));

        /// <summary>
        /// Guards the files and recordsSinceSizeCheck for this instance.
        /// </summary>
        private readonly object sync = new object();
        /// <summary>
        /// Counts appends since the last size check and goes back to 0 at each check.
        /// </summary>
        private int recordsSinceSizeCheck;

        /// <summary>
        /// The log file, or null while the settings name none.
        /// </summary>
        private static string LogPath
        {
            get
            {
                string path = ServerSettings.Instance.HIPAALogInterface;
                // A relative path resolves against the process's current directory.
                return string.IsNullOrEmpty(path) ? null : Path.GetFullPath(path);
            }
        }

        private static string ArchivePath
        {
            get { return Path.GetFullPath(ServerSettings.Instance.HipaaLogArchivePath); }
        }

        /// <summary>
        /// Recording is on while the log is enabled and a file is named.
        /// </summary>
        public HIPAALogCapabilities HIPAALogGetCapabilties()
        {
            // Both conditions are needed: an enabled log with no file named gives HIPAALOG_NONE.
            return ServerSettings.Instance.HIPAALogEnabled && LogPath != null
                ? HIPAALogCapabilities.HIPAALOG_NOAH_RECORDING_IS_ON
                : HIPAALogCapabilities.HIPAALOG_NONE;
        }

        public void HIPAALogAddRec(HIPAALogRec hlr)
        {
            string path = LogPath;
            // Only the file name is checked here, not HIPAALogEnabled.
            if (path == null)
                throw new InvalidOperationException("No HIPAA log file is set (HIPAALogInterface).");
            lock (sync)
            {
                // The folder is created on each append, so writing still works after the folder
                // has been removed.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.AppendAllText(path, ToXml(hlr) + Environment.NewLine);
                // With a counter of 100, the 100th, 200th and later appends check the size; a
                // counter of 0 or less makes every append check it.
                if (++recordsSinceSizeCheck >= ServerSettings.Instance.HipaaLogFileSizeCheckCounter)
                {
                    recordsSinceSizeCheck = 0;
                    // The limit is in bytes: 512 means files over 524288 bytes move. The new
                    // record goes with the moved file, and the next append starts a new file.
                    if (new FileInfo(path).Length > ServerSettings.Instance.HipaaLogMaxFileSizeKb * 1024)
                        Archive(path);
                }
            }
        }

        public List<HIPAALogRec> HIPAALogGetRecords()
        {
            lock (sync)
                return Read(LogPath);
        }

        public int HIPAALogDeleteRecords(DateTime priorToDate)
        {
            lock (sync)
            {
                int removed = 0;
                // The current file is passed with archived false, so it stays even when all of its
                // records go.
                if (LogPath != null && File.Exists(LogPath))
                    removed += Remove(LogPath, priorToDate, false);
                // The result counts removals across the current file and every archived file.
                foreach (string file in ArchivedFiles())
                    removed += Remove(file, priorToDate, true);
                return removed;
            }
        }

        public string[] HIPAALogGetArchivedFiles()
        {
            // Only names are handed out; HIPAALogGetArchivedRecords joins such a name back onto
            // ArchivePath.
            lock (sync)
                return ArchivedFiles().Select(Path.GetFileName).ToArray();
        }

        public List<HIPAALogRec> HIPAALogGetArchivedRecords(string archivedFile)
        {
            lock (sync)
            {
                if (archivedFile != null)
                    return Read(Path.Combine(ArchivePath, archivedFile));
                // Null means all archived files in ordinal name order, which for one log name is
                // oldest first because of the timestamp suffix.
                return ArchivedFiles().SelectMany(Read).ToList();
            }
        }

        public string HIPAALogBackup(string path)
        {
            string logPath = LogPath;
            if (logPath == null)
                throw new InvalidOperationException("No HIPAA log file is set (HIPAALogInterface).");
            lock (sync)
            {
                Directory.CreateDirectory(path);
                // The backup name adds an underscore and the time to milliseconds, and File.Copy
                // throws if that name already exists.
                string backup = Path.Combine(Path.GetFullPath(path), TimeStamped(logPath));
                if (File.Exists(logPath))
                    File.Copy(logPath, backup);
                else
                    File.WriteAllText(backup, "");
                log.InfoFormat("HIPAALogBackup(): {0} to {1}", logPath, backup);
                return backup;
            }
        }

        public string HIPAALogRestoreFromBackup(string path)
        {
            string logPath = LogPath;
            if (logPath == null)
                throw new InvalidOperationException("No HIPAA log file is set (HIPAALogInterface).");
            lock (sync)
            {
                // Read parses every line first, so a line that is not a complete record throws
                // before the current log is overwritten.
                Read(path);
                Directory.CreateDirectory(Path.GetDirectoryName(logPath));
                // Overwrite is true, so the current log is replaced entirely.
                File.Copy(path, logPath, true);
                log.InfoFormat("HIPAALogRestoreFromBackup(): {0} from {1}", logPath, path);
                return logPath;
            }
        }

        private void Archive(string path)
        {
            Directory.CreateDirectory(ArchivePath);
            string archived = Path.Combine(ArchivePath, TimeStamped(path));
            // File.Move throws if a file with that name is already in the folder.
            File.Move(path, archived);
            log.InfoFormat("HIPAALogAddRec(): {0} archived to {1}", path, archived);
        }

        private static string TimeStamped(string path)
        {
            // For example, log.xml becomes log_ followed by 17 digits from the year to the
            // millisecond, then .xml.
            return Path.GetFileNameWithoutExtension(path) + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + Path.GetExtension(path);
        }

        private static IEnumerable<string> ArchivedFiles()
        {
            // A missing folder means there are no archived files, not an error.
            if (!Directory.Exists(ArchivePath))
                return new string[0];
            return Directory.GetFiles(ArchivePath).OrderBy(f => f, StringComparer.Ordinal);
        }

        /// <summary>
        /// Rewrites the file without the records older than priorToDate; an archived file that
        /// keeps none goes.
        /// </summary>
        private static int Remove(string path, DateTime priorToDate, bool archived)
        {
            List<HIPAALogRec> records = Read(path);
            // Records at exactly priorToDate are kept; only earlier ones count as removed.
            List<HIPAALogRec> kept = records.Where(r => r.Time >= priorToDate).ToList();
            if (archived && kept.Count == 0)
                File.Delete(path);
            else if (kept.Count < records.Count)
                File.WriteAllLines(path, kept.Select(ToXml));
            return records.Count - kept.Count;
        }

        private static List<HIPAALogRec> Read(string path)
        {
            if (path == null || !File.Exists(path))
                return new List<HIPAALogRec>();
            // Blank lines are skipped, and every other line must be one element whose Time, UserId
            // and PatientId attributes convert, or the whole read throws.
            return File.ReadLines(path).Where(line => line.Trim().Length > 0).Select(line =>
            {
                XElement e = XElement.Parse(line);
                // Event is the only optional attribute; when it is missing, the cast gives null.
                return new HIPAALogRec { Time = (DateTime)e.Attribute("Time"), UserId = (int)e.Attribute("UserId"), PatientId = (int)e.Attribute("PatientId"), Event = (string)e.Attribute("Event") };
            }).ToList();
        }

        private static string ToXml(HIPAALogRec hlr)
        {
            // XAttribute writes the DateTime in XML form, which the (DateTime) cast in Read parses
            // back.
            var e = new XElement("HIPAALogRec", new XAttribute("Time", hlr.Time), new XAttribute("UserId", hlr.UserId), new XAttribute("PatientId", hlr.PatientId));
            if (hlr.Event != null)
                e.Add(new XAttribute("Event", hlr.Event));
            // DisableFormatting keeps each element on one line, which the line-by-line parsing in
            // Read depends on.
            return e.ToString(SaveOptions.DisableFormatting);
        }
    }
}
