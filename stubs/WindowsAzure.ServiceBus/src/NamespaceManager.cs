// Stands in for WindowsAzure.ServiceBus (Microsoft.ServiceBus): creates, looks up and deletes the
// queues of a namespace served by the stand-in (Microsoft.ServiceBus.exe).
using System;
using Microsoft.ServiceBus.Messaging;
using Newtonsoft.Json;

namespace Microsoft.ServiceBus
{
    public class NamespaceManager
    {
        readonly Uri address;
        readonly TokenProvider tokenProvider;

        public NamespaceManager(Uri address, TokenProvider tokenProvider)
        {
            this.address = address;
            this.tokenProvider = tokenProvider;
        }

        public bool QueueExists(string path)
        {
            return ServiceBusHttp.Send(address, tokenProvider, "GET", path, null, null) != null;
        }

        /// <summary>
        /// Throws MessagingEntityAlreadyExistsException when the queue is there.
        /// </summary>
        public QueueDescription CreateQueue(QueueDescription description)
        {
            ServiceBusHttp.Send(address, tokenProvider, "PUT", description.Path, null, JsonConvert.SerializeObject(description));
            return description;
        }

        /// <summary>
        /// Throws MessagingEntityNotFoundException when there is no such queue.
        /// </summary>
        public void DeleteQueue(string path)
        {
            if (ServiceBusHttp.Send(address, tokenProvider, "DELETE", path, null, null) == null)
                throw new MessagingEntityNotFoundException("No queue " + path);
        }
    }
}
