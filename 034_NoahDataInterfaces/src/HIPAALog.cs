using System;

namespace NoahDataInterfaces
{
    /// <summary>
    /// What the HIPAA log of a database interface records.
    /// </summary>
    [Flags]
    public enum HIPAALogCapabilities
    {
        HIPAALOG_NONE = 0,
        HIPAALOG_NOAH_RECORDING_IS_ON = 1
    }

    /// <summary>
    /// A record of the HIPAA log: who did what to which patient, and when.
    /// </summary>
    [Serializable]
    public class HIPAALogRec
    {
        public DateTime Time { get; set; }
        public int UserId { get; set; }
        public int PatientId { get; set; }
        public string Event { get; set; }
    }
}
