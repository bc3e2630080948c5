/*
 * Body of a request carrying one host name, the value AddNameToRemoteHost takes.
 */
namespace Privevex.Noah.NoahServerRESTModel.Requests
{
    public class AddNameToRemoteHostRequest
    {
        public string Hostname { get; set; }
    }
}
