using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace NoahDataObjects
{
    /// <summary>
    /// The mobile configuration of the server, kept as an XML file beside the server settings.
    /// </summary>
    [Serializable]
    public class MobileCnf
    {
        /// <summary>
        /// The name the mobile services reach this server under.
        /// </summary>
        public string HostName { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// Whether the mobile services over the internet (relay) and on the local network should run.
        /// </summary>
        public bool RunInternetService { get; set; }

        public bool RunLocalService { get; set; }

        /// <summary>
        /// The accepted data processing agreement; AgreementAcceptedUtc is null while none is.
        /// </summary>
        public Guid AgreementId { get; set; }

        public Guid AgreementAuthorId { get; set; }

        public DateTime? AgreementAcceptedUtc { get; set; }

        public List<MobileAppDataRequirement> AppDataRequirements { get; set; } = new List<MobileAppDataRequirement>();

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

    /// <summary>
    /// One data parameter a service app requires of the server.
    /// </summary>
    [Serializable]
    public class MobileAppDataRequirement
    {
        public int ModuleId { get; set; }

        public string Name { get; set; }

        public bool Required { get; set; }
    }
}
