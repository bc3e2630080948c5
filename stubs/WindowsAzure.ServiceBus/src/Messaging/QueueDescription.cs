// Stands in for WindowsAzure.ServiceBus (Microsoft.ServiceBus.Messaging): the queue that
// NamespaceManager.CreateQueue creates; a message older than DefaultMessageTimeToLive is dropped.
using System;

namespace Microsoft.ServiceBus.Messaging
{
    public class QueueDescription
    {
        public QueueDescription(string path)
        {
            Path = path;
            DefaultMessageTimeToLive = TimeSpan.MaxValue;
        }

        public string Path { get; private set; }

        public TimeSpan DefaultMessageTimeToLive { get; set; }
    }
}
