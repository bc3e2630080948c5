using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace NOAHBSIntegServerDBCore
{
    /// <summary>
    /// The web integration's settings, read from the settings file: the service id (host name)
    /// and port, the endpoints, the patient record transfer, the inbox database. Its
    /// ExportSettings element is read by ExportConfigurationSettings.
    /// </summary>
    [XmlRoot("ConfigurationSettings")]
    public class ConfigurationSettings : ServiceHostSettings
    {
        /// <summary>
        /// The settings file, by default NoahWebIntegration.config beside this assembly.
        /// </summary>
        public static string SettingsFile = Path.Combine(Path.GetDirectoryName(typeof(ConfigurationSettings).Assembly.Location), "NoahWebIntegration.config");

        public string NoahWebServiceId { get; set; }

        public int NoahWebServicePort { get; set; } = 8090;

        public PatientRecordTransferSettings PatientRecordTransfer { get; set; } = new PatientRecordTransferSettings();

        /// <summary>
        /// Connection string of the inbox database, e.g. Data Source=NoahBSInteg.sdf.
        /// </summary>
        public string DatabaseConnectionString { get; set; }

        /// <summary>
        /// Set when the settings were read again; the owner clears it once it has applied them.
        /// </summary>
        [XmlIgnore]
        public bool PropChanged { get; set; }

        /// <summary>
        /// Reads the settings file into this instance. Without a file the values stay as they are.
        /// </summary>
        public void getConfigSettings()
        {
            if (!File.Exists(SettingsFile))
            {
                LogUtility.logWARN("getConfigSettings: no settings file " + SettingsFile);
                return;
            }
            ConfigurationSettings read;
            using (Stream stream = File.OpenRead(SettingsFile))
                read = (ConfigurationSettings)new XmlSerializer(typeof(ConfigurationSettings)).Deserialize(stream);
            foreach (PropertyInfo property in typeof(ConfigurationSettings).GetProperties())
                if (property.CanWrite && property.Name != "PropChanged")
                    property.SetValue(this, property.GetValue(read, null), null);
            PropChanged = true;
        }

        /// <summary>
        /// The element of that name under the settings file's root; null without file or element.
        /// </summary>
        internal static XmlElement ReadSection(string name)
        {
            if (!File.Exists(SettingsFile))
                return null;
            XmlDocument doc = new XmlDocument();
            doc.Load(SettingsFile);
            return doc.DocumentElement[name];
        }
    }
}
