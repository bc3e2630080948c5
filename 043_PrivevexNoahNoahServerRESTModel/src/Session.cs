using System;

namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A session of a patient.
    /// </summary>
    public class Session
    {
        public int SessionID { get; set; }

        public int PatientID { get; set; }

        public Guid SessionGuid { get; set; }

        public DateTime CreateDate { get; set; }
    }
}
