/*
 * Event data for a patient record transfer, held as settable properties with no checks, so
 * handlers see exactly what the raiser assigned.
 */
using System;

namespace NoahWebIntegration
{
    public class PatientRecordTransferArg : EventArgs
    {
        private PatientRecordTransferInputEnum _PatientRecordInputEnum;
        private string _BusinessSystemPatientId;
        private string _NoahLocation;
        private string _BusinessSystemUserId;
        private byte[] _patientData;

        public string BusinessSystemPatientId
        {
            get { return _BusinessSystemPatientId; }
            set { _BusinessSystemPatientId = value; }
        }

        public string NoahLocation
        {
            get { return _NoahLocation; }
            set { _NoahLocation = value; }
        }

        public string BusinessSystemUserId
        {
            get { return _BusinessSystemUserId; }
            set { _BusinessSystemUserId = value; }
        }
        /// <summary>
        /// The getter and setter return and store the same array reference, so a handler that
        /// changes its bytes changes them for every holder of this argument.
        /// </summary>
        public byte[] patientData
        {
            get { return _patientData; }
            set { _patientData = value; }
        }

        public PatientRecordTransferInputEnum PatientRecordInputEnum
        {
            get { return _PatientRecordInputEnum; }
            set { _PatientRecordInputEnum = value; }
        }
    }

}
