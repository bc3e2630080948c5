// Stands in for WindowsAzure.ServiceBus (Microsoft.ServiceBus), which no registry serves: the
// type the server core's mobile services host names; it holds no members, as nothing calls any.
namespace Microsoft.ServiceBus
{
    public class TokenProvider
    {
    }
}
