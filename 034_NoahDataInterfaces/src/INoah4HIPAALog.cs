using System;
using System.Collections.Generic;

namespace NoahDataInterfaces
{
    /// <summary>
    /// The HIPAA log of a Noah 4 database interface: a data connector assembly implements it and
    /// the server loads it from the database interface folder.
    /// </summary>
    public interface INoah4HIPAALog
    {
        void HIPAALogAddRec(HIPAALogRec hlr);

        HIPAALogCapabilities HIPAALogGetCapabilties();

        /// <summary>
        /// The records of the log, oldest first.
        /// </summary>
        List<HIPAALogRec> HIPAALogGetRecords();

        /// <summary>
        /// Removes the records older than priorToDate from the log and its archive; the number
        /// removed.
        /// </summary>
        int HIPAALogDeleteRecords(DateTime priorToDate);

        string[] HIPAALogGetArchivedFiles();

        /// <summary>
        /// The records of one archived file, or of all of them when archivedFile is null.
        /// </summary>
        List<HIPAALogRec> HIPAALogGetArchivedRecords(string archivedFile);

        /// <summary>
        /// Copies the log into the folder path; the backup file's path.
        /// </summary>
        string HIPAALogBackup(string path);

        /// <summary>
        /// Replaces the log with the backup file path; the log's path.
        /// </summary>
        string HIPAALogRestoreFromBackup(string path);
    }
}
