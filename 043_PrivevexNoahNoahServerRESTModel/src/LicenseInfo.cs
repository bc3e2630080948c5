namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// The licence state of the server.
    /// </summary>
    public class LicenseInfo
    {
    }
}
