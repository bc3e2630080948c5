/*
 * The name for a remote host that NewRemoteHostConfig provisions.
 */
namespace Privevex.Noah.Public.Model
{
    public class NewRemoteHostRequest
    {
        public string Name { get; set; }
    }
}
