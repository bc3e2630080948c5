using System;

namespace NoahServerLib
{
    /// <summary>
    /// The setup data a module keeps for a patient.
    /// </summary>
    [Serializable]
    public class PatientSetup
    {
        public int PatientID { get; set; }
        public int ModuleID { get; set; }
        public byte[] Data { get; set; }
    }
}
