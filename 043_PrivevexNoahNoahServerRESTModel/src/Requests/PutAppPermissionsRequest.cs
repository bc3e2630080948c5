/*
 * Request body naming one mobile app permission state: module, user hash, permission and state.
 */
namespace Privevex.Noah.NoahServerRESTModel.Requests
{
    public class PutAppPermissionsRequest
    {
        public int ModuleId { get; set; }

        public string UserHash { get; set; }

        public int PermissionId { get; set; }

        public int StateId { get; set; }
    }
}
