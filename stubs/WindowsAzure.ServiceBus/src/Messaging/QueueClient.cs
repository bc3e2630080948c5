// Stands in for WindowsAzure.ServiceBus (Microsoft.ServiceBus.Messaging): sends to and receives
// from a queue of the stand-in's namespace; a received message is taken off the queue
// (ReceiveAndDelete).
using System;
using System.Globalization;

namespace Microsoft.ServiceBus.Messaging
{
    public class QueueClient
    {
        readonly MessagingFactory factory;

        internal QueueClient(MessagingFactory factory, string path)
        {
            this.factory = factory;
            Path = path;
        }

        public string Path { get; private set; }
        public bool IsClosed { get; private set; }

        /// <summary>
        /// Throws MessagingEntityNotFoundException when the queue is not there.
        /// </summary>
        public void Send(BrokeredMessage message)
        {
            CheckOpen();
            if (ServiceBusHttp.Send(factory.Address, factory.TokenProvider, "POST", Path + "/messages", null, message.ToJson()) == null)
                throw new MessagingEntityNotFoundException("No queue " + Path);
        }

        /// <summary>
        /// The next message, waiting at most serverWaitTime for one; null when none came.
        /// </summary>
        public BrokeredMessage Receive(TimeSpan serverWaitTime)
        {
            CheckOpen();
            int waitMs = (int)Math.Max(0, Math.Min(serverWaitTime.TotalMilliseconds, int.MaxValue / 2));
            string query = "timeout=" + waitMs.ToString(CultureInfo.InvariantCulture);
            string json = ServiceBusHttp.Send(factory.Address, factory.TokenProvider, "DELETE", Path + "/messages/head", query, null, waitMs + 30000);
            if (json == null)
            {
                // 204: nothing came; 404: no queue.
                if (!ServiceBusHttpQueueExists())
                    throw new MessagingEntityNotFoundException("No queue " + Path);
                return null;
            }
            return BrokeredMessage.FromJson(json);
        }

        bool ServiceBusHttpQueueExists()
        {
            return ServiceBusHttp.Send(factory.Address, factory.TokenProvider, "GET", Path, null, null) != null;
        }

        void CheckOpen()
        {
            if (IsClosed)
                throw new ObjectDisposedException("QueueClient " + Path);
        }

        public void Close()
        {
            IsClosed = true;
        }
    }
}
