namespace NOAHBSIntegServerDBCore
{
    /// <summary>
    /// Which configuration received data belongs to: the global one or a business system's
    /// integration configuration.
    /// </summary>
    public enum ConfigurationType
    {
        Global,
        Integration
    }
}
