/*
 * Body naming the app permission to delete by module id and user hash.
 */
namespace Privevex.Noah.NoahServerRESTModel.Requests
{
    public class DeleteAppPermissionsRequest
    {
        public int ModuleId { get; set; }

        public string UserHash { get; set; }
    }
}
