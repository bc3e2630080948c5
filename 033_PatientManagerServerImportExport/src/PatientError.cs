using System;

namespace PatientManagerServer.ImportExport
{
    /// <summary>
    /// One problem met while importing a patient; the import goes on and hands the list back to
    /// the caller. PatientNo and PatientGUID are null when the patient was not read yet, or when
    /// the message comes from the server.
    /// </summary>
    public class PatientError
    {
        public string PatientNo { get; private set; }
        public Guid? PatientGUID { get; private set; }
        public string Message { get; private set; }
        public string Details { get; private set; }

        public PatientError(string message)
            : this(null, null, message)
        {
        }

        public PatientError(string patientNo, Guid? patientGuid, string message, string details = null)
        {
            PatientNo = patientNo;
            PatientGUID = patientGuid;
            Message = message;
            Details = details;
        }

        public override string ToString()
        {
            return string.Format("{0} {1}: {2}", PatientNo, PatientGUID, Message);
        }
    }
}
