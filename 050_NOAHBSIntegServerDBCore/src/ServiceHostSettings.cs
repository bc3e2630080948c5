using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace NOAHBSIntegServerDBCore
{
    /// <summary>
    /// What the web integration's service hosts share: endpoints from the settings or from the
    /// program's configuration file, and the hosts' open and close timeouts.
    /// </summary>
    public class ServiceHostSettings
    {
        public bool UseConfigurationFile { get; set; }

        [XmlIgnore]
        public TimeSpan CloseTimeout { get; set; } = TimeSpan.FromMinutes(1);

        [XmlIgnore]
        public TimeSpan OpenTimeout { get; set; } = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Timeouts are written as TimeSpan text, e.g. 00:01:00.
        /// </summary>
        [XmlElement("CloseTimeout")]
        public string CloseTimeoutText { get { return CloseTimeout.ToString(); } set { CloseTimeout = TimeSpan.Parse(value); } }

        [XmlElement("OpenTimeout")]
        public string OpenTimeoutText { get { return OpenTimeout.ToString(); } set { OpenTimeout = TimeSpan.Parse(value); } }

        public List<ConfigurationSettingsEndPoint> ServiceEndpoints { get; set; } = new List<ConfigurationSettingsEndPoint>();
    }
}
