using Privevex.Noah.Public.Model;

namespace Privevex.Noah.Api.Web.Business
{
    /// <summary>
    /// A provisioned remote host with the Service Bus names and keys it is given: the namespace
    /// (SbName, its key SbKey) and its message queue (QueueName, read with the key QueueKey of the
    /// policy SbQueueName). The names are those the remote host's provisioning client reads.
    /// </summary>
    public class RemoteHostConfiguration : RemoteHostConfig
    {
        public string SbName { get; set; }

        public string SbKey { get; set; }

        public string SbQueueName { get; set; }

        public string QueueName { get; set; }

        public string QueueKey { get; set; }
    }
}
