// Stands in for WindowsAzure.ServiceBus (Microsoft.ServiceBus), which no registry serves: the
// shared access key that a client signs its requests to the namespace with; the stand-in sends
// the key name and key with each request (header ServiceBusAuthorization).
namespace Microsoft.ServiceBus
{
    public class TokenProvider
    {
        internal string KeyName { get; private set; }
        internal string Key { get; private set; }

        public static TokenProvider CreateSharedAccessSignatureTokenProvider(string keyName, string sharedAccessKey)
        {
            return new TokenProvider { KeyName = keyName, Key = sharedAccessKey };
        }
    }
}
