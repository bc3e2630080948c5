namespace NoahWebIntegration
{
    /// <summary>
    /// What a business system sent through the web integration.
    /// </summary>
    public enum WebInputEnum
    {
        PatientImport
    }
}
