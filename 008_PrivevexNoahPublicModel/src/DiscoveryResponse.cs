/*
 * The customer's name and the connection type it prefers.
 */
namespace Privevex.Noah.Public.Model
{
    public class DiscoveryResponse
    {
        public string CustomerName { get; set; }

        public ConnectionPreferenceType ConnectionPreference { get; set; }
    }
}
