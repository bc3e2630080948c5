namespace NoahWebIntegration
{
    /// <summary>
    /// The owner that creates the web integration host and opens it with its settings.
    /// </summary>
    public class NoahWebIntegrationManager
    {
    }
}
