namespace NOAHBSIntegServerDBCore
{
    /// <summary>
    /// Settings of the patient record transfer service, hosted beside the web integration when
    /// enabled.
    /// </summary>
    public class PatientRecordTransferSettings : ServiceHostSettings
    {
        public bool EnablePatientRecordTransfer { get; set; }

        public int NoahPatientRecordTransferWebServicePort { get; set; } = 8091;
    }
}
