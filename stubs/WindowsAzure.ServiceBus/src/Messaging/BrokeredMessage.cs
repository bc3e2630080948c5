// Stands in for WindowsAzure.ServiceBus (Microsoft.ServiceBus.Messaging): a message with a body
// (an object kept as its DataContractSerializer XML, as the Service Bus keeps it) and properties.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using Newtonsoft.Json;

namespace Microsoft.ServiceBus.Messaging
{
    public sealed class BrokeredMessage
    {
        public BrokeredMessage()
        {
            MessageId = Guid.NewGuid().ToString("N");
            Properties = new Dictionary<string, object>();
        }

        public BrokeredMessage(object serializableObject) : this()
        {
            if (serializableObject == null)
                return;
            using (var text = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(text))
                    new DataContractSerializer(serializableObject.GetType()).WriteObject(writer, serializableObject);
                Body = text.ToString();
            }
        }

        public string MessageId { get; set; }
        public string CorrelationId { get; set; }
        public string ReplyTo { get; set; }
        public string Label { get; set; }
        public IDictionary<string, object> Properties { get; private set; }

        [JsonProperty]
        internal string Body { get; set; }

        public T GetBody<T>()
        {
            if (Body == null)
                return default(T);
            using (XmlReader reader = XmlReader.Create(new StringReader(Body)))
                return (T)new DataContractSerializer(typeof(T)).ReadObject(reader);
        }

        internal string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        internal static BrokeredMessage FromJson(string json)
        {
            return JsonConvert.DeserializeObject<BrokeredMessage>(json);
        }
    }
}
