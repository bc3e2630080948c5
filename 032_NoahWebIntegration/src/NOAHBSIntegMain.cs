namespace NoahWebIntegration
{
    /// <summary>
    /// The integration's main object that the service creates at its start.
    /// </summary>
    public class NOAHBSIntegMain
    {
    }
}
