// Stands in for WindowsAzure.ServiceBus (Microsoft.ServiceBus.Messaging): sends to a topic of the
// stand-in's namespace, which keeps what is sent.
using System;

namespace Microsoft.ServiceBus.Messaging
{
    public class TopicClient
    {
        readonly MessagingFactory factory;

        internal TopicClient(MessagingFactory factory, string path)
        {
            this.factory = factory;
            Path = path;
        }

        /// <summary>
        /// The topic is the connection string's EntityPath.
        /// </summary>
        public static TopicClient CreateFromConnectionString(string connectionString)
        {
            MessagingFactory factory = MessagingFactory.CreateFromConnectionString(connectionString);
            return factory.CreateTopicClient(factory.EntityPath);
        }

        public string Path { get; private set; }
        public bool IsClosed { get; private set; }

        /// <summary>
        /// Throws MessagingEntityNotFoundException when the topic is not there, a MessagingException
        /// when the namespace is not reached.
        /// </summary>
        public void Send(BrokeredMessage message)
        {
            if (IsClosed)
                throw new ObjectDisposedException("TopicClient " + Path);
            if (ServiceBusHttp.Send(factory.Address, factory.TokenProvider, "POST", Path + "/messages", null, message.ToJson()) == null)
                throw new MessagingEntityNotFoundException("No topic " + Path);
        }

        public void Close()
        {
            IsClosed = true;
        }
    }
}
