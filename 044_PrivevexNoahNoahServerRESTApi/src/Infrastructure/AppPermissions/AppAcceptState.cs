namespace Privevex.Noah.NoahServerRESTApi.Infrastructure.AppPermissions
{
    /// <summary>
    /// The accept state of one app.
    /// </summary>
    public class AppAcceptState
    {
    }
}
