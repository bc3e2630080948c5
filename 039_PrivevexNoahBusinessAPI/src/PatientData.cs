using System;

namespace Privevex.Noah.BusinessAPI
{
    /// <summary>
    /// The keys of a patient as the business API hands them to the client programs.
    /// </summary>
    [Serializable]
    public class PatientData
    {
        public int ID { get; set; }
        public Guid PatientGUID { get; set; }
    }
}
