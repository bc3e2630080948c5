using System.Collections.Generic;

namespace Privevex.Noah.Public.Model
{
    /// <summary>
    /// One page of the patients a search found.
    /// </summary>
    public class PatientSearch
    {
        public List<Patient> Patients { get; set; }

        public int Page { get; set; }

        public int PageSize { get; set; }

        public int TotalCount { get; set; }
    }
}
