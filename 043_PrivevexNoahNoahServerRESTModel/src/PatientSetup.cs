namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A module setup stored for a patient.
    /// </summary>
    public class PatientSetup
    {
        public int PatientID { get; set; }

        public int ModuleID { get; set; }

        public byte[] Data { get; set; }
    }
}
