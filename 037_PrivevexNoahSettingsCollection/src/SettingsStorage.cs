using System;
using System.IO;
using System.Xml.Linq;

namespace PRIVEVEX.Noah.SettingsCollection
{
    /// <summary>
    /// The system configuration file of the installation. Its root element holds a SystemSettings
    /// element in the Noah2008 namespace, whose children (ConnectionStringAssemblySurffix,
    /// UseSmartOperation, LogFilePath ...) carry no namespace.
    /// </summary>
    public static class SettingsStorage
    {
        public static readonly XNamespace Noah2008 = "urn:Noah2008";

        /// <summary>
        /// The file ConfigXml is read from, on first use.
        /// </summary>
        public static string ConfigFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Noah.5", "Config", "SystemSettings.config");

        private static readonly object configLock = new object();
        private static XElement configXml;

        /// <summary>
        /// The root element of the configuration file. A missing file throws.
        /// </summary>
        public static XElement ConfigXml
        {
            get
            {
                lock (configLock)
                {
                    if (configXml == null)
                        configXml = XElement.Load(ConfigFilePath);
                    return configXml;
                }
            }
        }
    }
}
