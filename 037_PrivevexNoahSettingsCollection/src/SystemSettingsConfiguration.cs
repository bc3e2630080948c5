using System.Xml.Linq;

namespace PRIVEVEX.Noah.SettingsCollection
{
    /// <summary>
    /// The values of the SystemSettings element of the configuration file. A value that the file
    /// does not hold reads as false or null.
    /// </summary>
    public class SystemSettingsConfiguration
    {
        private static SystemSettingsConfiguration instance;

        private SystemSettingsConfiguration()
        {
        }

        public static SystemSettingsConfiguration Instance
        {
            get
            {
                if (instance == null)
                    instance = new SystemSettingsConfiguration();
                return instance;
            }
        }

        /// <summary>
        /// Whether the smart data connectors (DataConnectSmart*.dll) are used instead of the
        /// plain ones (DataConnect*.dll).
        /// </summary>
        public bool UseSmartOperation
        {
            get { return (bool?)Setting("UseSmartOperation") ?? false; }
        }

        /// <summary>
        /// The folder where the data connector loading writes its log.
        /// </summary>
        public string LogFilePath
        {
            get { return (string)Setting("LogFilePath"); }
        }

        private static XElement Setting(string name)
        {
            XElement systemSettings = SettingsStorage.ConfigXml.Element(SettingsStorage.Noah2008 + "SystemSettings");
            return systemSettings == null ? null : systemSettings.Element(name);
        }
    }
}
