using System.Runtime.Serialization;

namespace NOAHBSIntegServerDBCore
{
    /// <summary>
    /// The state of one transmitter job, as the business system asks for it.
    /// </summary>
    [DataContract]
    public class JobStatus
    {
        [DataMember]
        public string JobId { get; set; }

        [DataMember]
        public string Status { get; set; }
    }
}
