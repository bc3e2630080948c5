/*
 * Reply body carrying the permission ids of one mobile app.
 */
namespace Privevex.Noah.NoahServerRESTModel.Responses
{
    public class GetMobileAppPermissionsResult
    {
        public int[] PermissionIds { get; set; }
    }
}
