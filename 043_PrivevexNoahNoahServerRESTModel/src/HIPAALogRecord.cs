using System;

namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A record of the HIPAA log.
    /// </summary>
    public class HIPAALogRecord
    {
        public DateTime Time { get; set; }

        public int UserId { get; set; }

        public int PatientId { get; set; }

        public string Event { get; set; }
    }
}
