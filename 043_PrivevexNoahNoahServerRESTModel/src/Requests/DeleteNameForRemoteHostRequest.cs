/*
 * Body carrying one host name to remove from the remote host names.
 */
namespace Privevex.Noah.NoahServerRESTModel.Requests
{
    public class DeleteNameForRemoteHostRequest
    {
        public string Hostname { get; set; }
    }
}
