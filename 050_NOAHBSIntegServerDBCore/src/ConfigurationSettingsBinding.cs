/*
 * Holds the values one WCF binding of an endpoint is filled with, as XmlSerializer reads them from
 * the settings file. Each timeout is kept twice: as a TimeSpan that the code uses, which the
 * serializer skips, and as a text property that the serializer reads and writes under the
 * timeout's own element name.
 */
using System;
using System.ServiceModel;
using System.Xml.Serialization;

namespace NOAHBSIntegServerDBCore
{
    /// <summary>
    /// The values a binding of an endpoint is filled with; the defaults are WCF's own.
    /// </summary>
    public class ConfigurationSettingsBinding
    {
        public bool UseCookies { get; set; }

        public bool BypassProxyOnLocal { get; set; }

        [XmlIgnore]
        public TimeSpan CloseTimeout { get; set; } = TimeSpan.FromMinutes(1);

        [XmlIgnore]
        public TimeSpan OpenTimeout { get; set; } = TimeSpan.FromMinutes(1);

        [XmlIgnore]
        public TimeSpan SendTimeout { get; set; } = TimeSpan.FromMinutes(1);

        [XmlIgnore]
        public TimeSpan ReceiveTimeout { get; set; } = TimeSpan.FromMinutes(10);

        /// <summary>
        /// The setter parses TimeSpan text such as 00:01:00 into CloseTimeout. Text that
        /// TimeSpan.Parse rejects throws, and that makes deserializing the settings fail.
        /// </summary>
        [XmlElement("CloseTimeout")]
        public string CloseTimeoutText { get { return CloseTimeout.ToString(); } set { CloseTimeout = TimeSpan.Parse(value); } }

        [XmlElement("OpenTimeout")]
        public string OpenTimeoutText { get { return OpenTimeout.ToString(); } set { OpenTimeout = TimeSpan.Parse(value); } }

        [XmlElement("SendTimeout")]
        public string SendTimeoutText { get { return SendTimeout.ToString(); } set { SendTimeout = TimeSpan.Parse(value); } }

        [XmlElement("ReceiveTimeout")]
        public string ReceiveTimeoutText { get { return ReceiveTimeout.ToString(); } set { ReceiveTimeout = TimeSpan.Parse(value); } }

        /// <summary>
        /// Sizes are in bytes: 524288 is 512 KB and 65536 is 64 KB.
        /// </summary>
        public long MaxBufferPoolSize { get; set; } = 524288;

        public long MaxReceivedMessageSize { get; set; } = 65536;

        public int MaxBufferSize { get; set; } = 65536;

        public int MaxStringContentLenght { get; set; } = 8192;

        public int MaxArrayLenght { get; set; } = 16384;

        public int MaxBytePerRead { get; set; } = 4096;

        public int MaxDepth { get; set; } = 32;

        public int MaxtableCharCount { get; set; } = 16384;

        public HostNameComparisonMode HostNameComparisonMode { get; set; } = HostNameComparisonMode.StrongWildcard;

        public WSMessageEncoding MessageEncoding { get; set; } = WSMessageEncoding.Text;
    }
}
