// Stands in for WindowsAzure.ServiceBus (Microsoft.ServiceBus.Messaging), which no registry
// serves: the type the server core's mobile services names; it holds no members, as nothing
// calls any.
namespace Microsoft.ServiceBus.Messaging
{
    public class TopicClient
    {
    }
}
