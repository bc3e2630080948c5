using System;

namespace NoahLog
{
    /// <summary>
    /// One entry sent to the log server (INoahLogServer.Log) and handed on to its clients.
    /// </summary>
    [Serializable]
    public class NoahLogEntry
    {
        public NoahLogEntryType EntryType { get; set; }

        public string Message { get; set; }

        public DateTime Time { get; set; }
    }
}
