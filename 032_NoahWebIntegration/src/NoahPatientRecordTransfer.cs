/*
 * Implements the record transfer service as one shared instance that forwards each call to the
 * handler attached to its event. PutPatientRecord passes the received bytes through
 * delPatientRecordRecived, and GetPatientRecord asks delPatientRecordTransfer for the bytes; both
 * build their argument with NewArg.
 */
using System.ServiceModel;

namespace NoahWebIntegration
{
    /// <summary>
    /// The patient record transfer web service: records are handed to and taken from the host's
    /// subscribers.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class NoahPatientRecordTransfer : INoahBusinessPatientRecordTransferInteface
    {
        public event NOAHBSIntegHost.PatientRecordReceived delPatientRecordRecived;

        public event NOAHBSIntegHost.PatientRecordTransfer delPatientRecordTransfer;

        public int PutPatientRecord(string noahLocation, string businessSystemUserId, string businessSystemPatientId, byte[] patientData)
        {
            PatientRecordTransferArg e = NewArg(PatientRecordTransferInputEnum.Receive, noahLocation, businessSystemUserId, businessSystemPatientId);
            e.patientData = patientData;
            // Without a subscriber the caller gets -1; otherwise the handler's int is returned
            // unchanged.
            return delPatientRecordRecived != null ? delPatientRecordRecived(this, e) : -1;
        }

        public byte[] GetPatientRecord(string noahLocation, string businessSystemUserId, string businessSystemPatientId)
        {
            PatientRecordTransferArg e = NewArg(PatientRecordTransferInputEnum.Transfer, noahLocation, businessSystemUserId, businessSystemPatientId);
            // The Transfer argument carries no patientData; the handler's returned bytes, or null
            // when no handler is attached, go back to the caller.
            return delPatientRecordTransfer != null ? delPatientRecordTransfer(this, e) : null;
        }

        /// <summary>
        /// Fills only the direction and the three identifiers that both calls share.
        /// </summary>
        private static PatientRecordTransferArg NewArg(PatientRecordTransferInputEnum input, string noahLocation, string businessSystemUserId, string businessSystemPatientId)
        {
            return new PatientRecordTransferArg
            {
                PatientRecordInputEnum = input,
                NoahLocation = noahLocation,
                BusinessSystemUserId = businessSystemUserId,
                BusinessSystemPatientId = businessSystemPatientId
            };
        }
    }
}
