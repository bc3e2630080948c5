using System.ServiceModel;

namespace NoahWebIntegration
{
    /// <summary>
    /// The patient record transfer service: whole patient records between the business system
    /// and Noah.
    /// </summary>
    [ServiceContract]
    public interface INoahBusinessPatientRecordTransferInteface
    {
        /// <summary>
        /// A record for Noah; returns the receiver's result, -1 when nobody takes it.
        /// </summary>
        [OperationContract]
        int PutPatientRecord(string noahLocation, string businessSystemUserId, string businessSystemPatientId, byte[] patientData);

        /// <summary>
        /// The Noah record of the business system's patient; null when nobody gives it.
        /// </summary>
        [OperationContract]
        byte[] GetPatientRecord(string noahLocation, string businessSystemUserId, string businessSystemPatientId);
    }
}
