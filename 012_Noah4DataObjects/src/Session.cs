using System;

namespace NoahDataObjects
{
    /// <summary>
    /// A session of a patient.
    /// </summary>
    [Serializable]
    public class Session
    {
        public int m_intN_SessionID;
        public int m_intN_PatientID;
        public Guid SessionGuid { get; set; }
        public DateTime CreateDate { get; set; }
    }
}
