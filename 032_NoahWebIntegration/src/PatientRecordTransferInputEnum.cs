namespace NoahWebIntegration
{
    /// <summary>
    /// The direction of a patient record transfer: a record received from the business system,
    /// or one it asks for.
    /// </summary>
    public enum PatientRecordTransferInputEnum
    {
        Receive,
        Transfer
    }
}
