// Stands in for WindowsAzure.ServiceBus (Microsoft.ServiceBus.Messaging): the clients of one
// namespace, made from its address and key or from a connection string
// (Endpoint=sb://host:port/;SharedAccessKeyName=...;SharedAccessKey=...[;EntityPath=...]).
using System;

namespace Microsoft.ServiceBus.Messaging
{
    public class MessagingFactory
    {
        internal Uri Address { get; private set; }
        internal TokenProvider TokenProvider { get; private set; }
        internal string EntityPath { get; private set; }

        public static MessagingFactory Create(Uri address, TokenProvider tokenProvider)
        {
            return new MessagingFactory { Address = address, TokenProvider = tokenProvider };
        }

        public static MessagingFactory CreateFromConnectionString(string connectionString)
        {
            string endpoint = null, keyName = null, key = null, entityPath = null;
            foreach (string part in connectionString.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq < 0)
                    continue;
                string name = part.Substring(0, eq).Trim(), value = part.Substring(eq + 1).Trim();
                if (name.Equals("Endpoint", StringComparison.OrdinalIgnoreCase))
                    endpoint = value;
                else if (name.Equals("SharedAccessKeyName", StringComparison.OrdinalIgnoreCase))
                    keyName = value;
                else if (name.Equals("SharedAccessKey", StringComparison.OrdinalIgnoreCase))
                    key = value;
                else if (name.Equals("EntityPath", StringComparison.OrdinalIgnoreCase))
                    entityPath = value;
            }
            if (endpoint == null)
                throw new ArgumentException("The connection string names no Endpoint.", "connectionString");
            MessagingFactory factory = Create(new Uri(endpoint), TokenProvider.CreateSharedAccessSignatureTokenProvider(keyName, key));
            factory.EntityPath = entityPath;
            return factory;
        }

        public QueueClient CreateQueueClient(string path)
        {
            return new QueueClient(this, path);
        }

        public TopicClient CreateTopicClient(string path)
        {
            return new TopicClient(this, path);
        }
    }
}
