using System.ServiceModel;
using NOAHBSIntegServerDBCore;

namespace NoahWebIntegration
{
    /// <summary>
    /// The web service business systems call: patient data in Noah XML, queries, and control of
    /// the transmitter's jobs.
    /// </summary>
    [ServiceContract]
    public interface INoahBusinessIntegrationWebInterface
    {
        /// <summary>
        /// Validates the data and puts it into the inbox; returns the inbox id, -1 when refused.
        /// </summary>
        [OperationContract]
        int ImportPatientData(string noahLocation, string businessSystemUser, string besPid, string data);

        [OperationContract]
        string BesQuery(string businessSystemUser, string data);

        [OperationContract]
        void HaltTransmitter(bool halt);

        [OperationContract]
        bool CancelJob(string jobId);

        [OperationContract]
        bool ResendJob(string jobId);

        [OperationContract]
        JobStatus[] StatusJob(string jobId);
    }
}
