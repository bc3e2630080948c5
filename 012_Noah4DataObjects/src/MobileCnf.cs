using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace NoahDataObjects
{
    /// <summary>
    /// The mobile configuration of the server, kept as an XML file beside the server settings.
    /// </summary>
    public class MobileCnf
    {
        /// <summary>
        /// Reads the file written from SaveAsXmlText0. A missing or unreadable file throws.
        /// </summary>
        public static object GetXmlSettingsAsObject(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            using (XmlReader reader = XmlReader.Create(stream))
                return new XmlSerializer(typeof(MobileCnf)).Deserialize(reader);
        }

        /// <summary>
        /// The XML text of this configuration, without an XML declaration or namespace
        /// declarations, so it can be written to a file in any encoding.
        /// </summary>
        public string SaveAsXmlText0()
        {
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add("", "");
            using (var text = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true }))
                    new XmlSerializer(typeof(MobileCnf)).Serialize(writer, this, namespaces);
                return text.ToString();
            }
        }
    }
}
