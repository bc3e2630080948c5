using System;

namespace NoahServerCloudProvisioning
{
  /// <summary>
  /// The service bus names and keys the provisioning service gives a remote host: the namespace
  /// (SbName, its key SbKey), the host's message queue (QueueName, read with the key QueueKey of
  /// the policy SbQueueName), the relay (RelayName, listened to with RelayListenPolicyKey of the
  /// policy RelayListenPolicyKeyName) and the topic of the service app events (TopicName, sent to
  /// with TopicSendKey of the policy TopicPolicySendKeyName).
  /// </summary>
  public class ConnectionKeys
  {
    public Guid RemoteHostID { get; set; }
    public string SbName { get; set; }
    public string SbKey { get; set; }
    public string SbQueueName { get; set; }
    public string QueueName { get; set; }
    public string QueueKey { get; set; }
    public string RelayName { get; set; }
    public string RelayListenPolicyKeyName { get; set; }
    public string RelayListenPolicyKey { get; set; }
    public string TopicName { get; set; }
    public string TopicPolicySendKeyName { get; set; }
    public string TopicSendKey { get; set; }
  }
}
