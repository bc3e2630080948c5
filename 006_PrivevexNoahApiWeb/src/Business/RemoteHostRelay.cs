using System;
using System.Collections.Concurrent;
using Microsoft.ServiceBus;
using Microsoft.ServiceBus.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Privevex.Noah.Common;
using log4net;

namespace Privevex.Noah.Api.Web.Business
{
    /// <summary>
    /// Asks a remote host (a Noah server's mobile services host) through its queue at the Service Bus:
    /// a message labelled Invoke names a member of the server's data manager (property Member) and
    /// carries its arguments as a JSON array; the answer comes to a queue of our own (ReplyTo),
    /// correlated by the message id, with an Error property when it failed. A remote host serves
    /// only a connected user, who stays connected for its time to live (whole minutes) after each
    /// call: after a minute without an exchange the relay connects again.
    /// </summary>
    public class RemoteHostRelay
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(RemoteHostRelay));

        public const string ConnectLabel = "Connect";
        public const string InvokeLabel = "Invoke";
        public const string RemoteHostIdProperty = "RemoteHostId";
        public const string MemberProperty = "Member";
        public const string ErrorProperty = "Error";

        /// <summary>
        /// Member prefix: the server's own data (its ServerDataManager); other members are its data
        /// manager's.
        /// </summary>
        public const string ServerDataManagerMember = "ServerDataManager.";

        /// <summary>
        /// Member prefixes: the server's converting with its data types, the events to its clients
        /// (and their notification categories), its mobile apps.
        /// </summary>
        public const string ServerActionConverterMember = "ServerActionConverter.";
        public const string NotificationManagerMember = "NotificationManager.";
        public const string AppPermissionsManagerMember = "AppPermissionsManager.";

        private readonly TimeSpan _answerTimeout;
        private static readonly TimeSpan ConnectAgainAfter = TimeSpan.FromMinutes(1);
        private readonly ConcurrentDictionary<Guid, DateTime> _lastExchange = new ConcurrentDictionary<Guid, DateTime>();

        public RemoteHostRelay(TimeSpan answerTimeout)
        {
            _answerTimeout = answerTimeout;
        }

        /// <summary>
        /// The member's result (JSON), or a NoahException with the remote host's error.
        /// </summary>
        public JToken Invoke(RemoteHostConfiguration host, string member, params object[] arguments)
        {
            DateTime last;
            if (!_lastExchange.TryGetValue(host.RemoteHostID, out last) || DateTime.UtcNow - last > ConnectAgainAfter)
                Send(host, ConnectLabel, null, null);
            return Send(host, InvokeLabel, member, JsonConvert.SerializeObject(arguments));
        }

        private JToken Send(RemoteHostConfiguration host, string label, string member, string body)
        {
            Uri address = ServiceBusEnvironment.CreateServiceUri("sb", host.SbName, string.Empty);
            TokenProvider tokenProvider = TokenProvider.CreateSharedAccessSignatureTokenProvider(host.SbQueueName, host.QueueKey);
            var namespaceManager = new NamespaceManager(address, tokenProvider);
            string replyTo = "reply-" + Guid.NewGuid().ToString("N");
            namespaceManager.CreateQueue(new QueueDescription(replyTo));
            try
            {
                MessagingFactory factory = MessagingFactory.Create(address, tokenProvider);
                var request = new BrokeredMessage(body) { Label = label, ReplyTo = replyTo };
                request.Properties[RemoteHostIdProperty] = host.RemoteHostID.ToString();
                if (member != null)
                    request.Properties[MemberProperty] = member;
                try
                {
                    factory.CreateQueueClient(host.QueueName).Send(request);
                }
                catch (MessagingEntityNotFoundException)
                {
                    throw new NoahException("The remote host " + host.RemoteHostID + " is not online.");
                }
                QueueClient answers = factory.CreateQueueClient(replyTo);
                DateTime until = DateTime.UtcNow + _answerTimeout;
                while (DateTime.UtcNow < until)
                {
                    BrokeredMessage answer = answers.Receive(until - DateTime.UtcNow);
                    if (answer == null || answer.CorrelationId != request.MessageId)
                        continue;
                    _lastExchange[host.RemoteHostID] = DateTime.UtcNow;
                    object error;
                    if (answer.Properties.TryGetValue(ErrorProperty, out error))
                        throw new NoahException(member + ": " + error);
                    string json = answer.GetBody<string>();
                    return string.IsNullOrEmpty(json) ? null : JToken.Parse(json);
                }
                log.WarnFormat("RemoteHostRelay: no answer from remote host {0} to {1} {2}", host.RemoteHostID, label, member);
                throw new NoahException("The remote host " + host.RemoteHostID + " did not answer.");
            }
            finally
            {
                namespaceManager.DeleteQueue(replyTo);
            }
        }
    }
}
