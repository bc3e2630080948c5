using System;

namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A patient, as the patients routes send and take it.
    /// </summary>
    public class Patient
    {
        public int PatientID { get; set; }

        public Guid PatientGuid { get; set; }

        public string PatientNo { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public DateTime? DateOfBirth { get; set; }

        public int Sex { get; set; }

        public DateTime CreateDate { get; set; }

        /// <summary>
        /// Not 0 for a test patient.
        /// </summary>
        public int TestPatient { get; set; }
    }
}
