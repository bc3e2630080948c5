namespace NOAHBSIntegServerDBCore
{
    /// <summary>
    /// The service contract an endpoint serves.
    /// </summary>
    public enum ContractTypes
    {
        INoahBusinessIntegrationWebInterface,
        INoahBusinessPatientRecordTransferInteface
    }
}
