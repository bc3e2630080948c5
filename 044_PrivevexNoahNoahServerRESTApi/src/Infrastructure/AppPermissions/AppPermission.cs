namespace Privevex.Noah.NoahServerRESTApi.Infrastructure.AppPermissions
{
    /// <summary>
    /// The state of one permission of an app for one user.
    /// </summary>
    public class AppPermission
    {
    }
}
