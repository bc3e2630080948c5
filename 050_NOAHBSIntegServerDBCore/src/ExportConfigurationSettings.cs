using System;
using System.Reflection;
using System.Xml;

namespace NOAHBSIntegServerDBCore
{
    /// <summary>
    /// Settings of the Noah XML (NoahDx) data the web integration receives: namespace and DTD
    /// versions, encoding and the folder of the schema files. Read from the ExportSettings element
    /// of the settings file when created.
    /// </summary>
    public class ExportConfigurationSettings
    {
        public ExportConfigurationSettings()
        {
            getConfigSettings();
        }

        /// <summary>
        /// Received data is first rewritten to the current namespace, encoding and DTD.
        /// </summary>
        public bool WriteInvalidDatabases { get; set; }

        public string WSIXmlVersion { get; set; } = "1.0";

        public string WSIEncoding { get; set; } = "utf-8";

        public string NoahDxNamespaceVersion { get; set; }

        /// <summary>
        /// Where the DTDs are (base URI); contains "xsd" when data is validated per patient
        /// against the schema artefacts instead.
        /// </summary>
        public string NoahDxDTDVersion { get; set; }

        public string XMLSchemaDirectory { get; set; }

        /// <summary>
        /// The DTD file the received data is declared with.
        /// </summary>
        public string XMLExportNamespace { get; set; }

        /// <summary>
        /// The namespace whose schema files validate the data.
        /// </summary>
        public string ExportNamespaceName { get; set; }

        /// <summary>
        /// Each child element of ExportSettings sets the property of its name.
        /// </summary>
        public void getConfigSettings()
        {
            XmlElement section = ConfigurationSettings.ReadSection("ExportSettings");
            if (section == null)
                return;
            foreach (XmlNode node in section.ChildNodes)
            {
                PropertyInfo property = GetType().GetProperty(node.Name);
                if (node is XmlElement && property != null)
                    property.SetValue(this, Convert.ChangeType(node.InnerText, property.PropertyType), null);
            }
        }
    }
}
