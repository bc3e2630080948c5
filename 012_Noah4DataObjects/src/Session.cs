namespace NoahDataObjects
{
    /// <summary>
    /// A session of a patient.
    /// </summary>
    public class Session
    {
        public int m_intN_SessionID;
        public int m_intN_PatientID;
    }
}
