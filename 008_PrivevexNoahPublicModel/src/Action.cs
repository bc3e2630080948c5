/*
 * An action recorded in a session for a patient, with its data type and format codes, description,
 * creation time, and data as a string.
 */
using System;

namespace Privevex.Noah.Public.Model
{
    public class Action
    {
        public int Id { get; set; }

        public int SessionId { get; set; }

        public int PatientId { get; set; }

        public int DataTypeCode { get; set; }

        public int DataFormat { get; set; }

        public string Description { get; set; }

        public DateTime CreateDate { get; set; }

        public string Data { get; set; }
    }
}
