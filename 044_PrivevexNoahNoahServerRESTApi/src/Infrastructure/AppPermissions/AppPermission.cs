namespace Privevex.Noah.NoahServerRESTApi.Infrastructure.AppPermissions
{
    /// <summary>
    /// The state of one permission of an app for one user.
    /// </summary>
    public class AppPermission
    {
        public int ModuleId { get; set; }

        public string UserHash { get; set; }

        public int PermissionId { get; set; }

        public int StateId { get; set; }
    }
}
