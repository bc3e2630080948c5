namespace Privevex.Noah.NoahServerRESTApi.Options
{
    /// <summary>
    /// Settings of the REST API.
    /// </summary>
    public class AppSettings
    {
    }
}
