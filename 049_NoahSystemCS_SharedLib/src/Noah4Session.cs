/*
 * A patient's session, keyed by an int ID and PatientID. Noah4SessionEx adds the session's
 * actions, and PatientExportData carries those as an array.
 */
using System;

namespace NoahSystemCS_SharedLib
{
    [Serializable]
    public class Noah4Session
    {
        public int ID { get; set; }
        public int PatientID { get; set; }
        public DateTime CreateDate { get; set; }
    }

    /// <summary>
    /// A session with its actions.
    /// </summary>
    [Serializable]
    public class Noah4SessionEx : Noah4Session
    {
        public Noah4ActionEx[] Noah4Actions { get; set; }
    }
}
