/*
 * Body carrying the AppUserSid whose mobile app permissions are deleted.
 */
namespace Privevex.Noah.NoahServerRESTModel.Requests
{
    public class DeleteMobileAppPermissionsRequest
    {
        public string AppUserSid { get; set; }
    }
}
