using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace NoahDataInterfacesExt
{
    /// <summary>
    /// A configuration data object that writes itself to a configuration database.
    /// </summary>
    public interface INoahConfigurationData
    {
        void PersistObject(object cfgDatabase);
    }

    /// <summary>
    /// A property of a configuration scope: its name and value.
    /// </summary>
    [Serializable]
    public class CfgProperty
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// The values of a configuration scope as the configuration database stores them: the XML
    /// document &lt;Configuration&gt;&lt;scope property="value" .../&gt;&lt;/Configuration&gt;.
    /// A scope read from several records holds one child per record.
    /// </summary>
    [Serializable]
    public class CfgScopeValues
    {
        private readonly List<CfgScopeValues> children = new List<CfgScopeValues>();

        public CfgScopeValues(string scope)
        {
            Scope = scope;
        }

        public string Scope { get; }

        public CfgProperty[] Properties { get; private set; } = new CfgProperty[0];

        /// <summary>
        /// The id of the record in the database, so that a save updates it.
        /// </summary>
        public int Id { get; set; }

        public DateTime LastModified { get; set; }

        public IList<CfgScopeValues> Children => children;

        public void Add(CfgScopeValues values)
        {
            children.Add(values);
        }

        public void ReadFromCfgDatabase(byte[] data)
        {
            var doc = new XmlDocument { XmlResolver = null };
            doc.LoadXml(Encoding.UTF8.GetString(data).TrimStart('\uFEFF'));
            XmlElement element = doc.DocumentElement?.SelectSingleNode(Scope) as XmlElement ?? doc.DocumentElement?.FirstChild as XmlElement;
            Properties = element == null ? new CfgProperty[0] : element.Attributes.Cast<XmlAttribute>().Select(a => new CfgProperty { Name = a.Name, Value = a.Value }).ToArray();
        }
    }

    public static class XMLTags
    {
        public const string CONFIGURATION = "Configuration";
        public const string XMLDECLARATION = "version='1.0' encoding='UTF-8";
    }

    public static class ConfigurationScopeHelper
    {
        /// <summary>
        /// The table of contents of the configuration, and its signature.
        /// </summary>
        public const string CONFIG_TOC_SCOPE = "TOC";
        public const string CONFIG_SIG_SCOPE = "SIG";
    }

    /// <summary>
    /// The version the configuration keys carry.
    /// </summary>
    public static class ConfigSettings
    {
        public const int APPLICATION_VERSION_MAJOR = 4;
        public const int APPLICATION_VERSION_MINOR = 16;
        public const int APPLICATION_VERSION_SP = 0;
    }

    /// <summary>
    /// A configuration scope known to the application: its name and the record key it is stored under.
    /// </summary>
    public class ScopeValue
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// The configuration scopes the application registered.
    /// </summary>
    public static class ScopeValues
    {
        private static readonly Dictionary<string, ScopeValue> scopes = new Dictionary<string, ScopeValue>();

        public static void Register(string name, string value)
        {
            lock (scopes)
                scopes[name] = new ScopeValue { Name = name, Value = value };
        }

        public static ScopeValue FindScope(string name)
        {
            lock (scopes)
                return scopes.TryGetValue(name, out ScopeValue value) ? value : null;
        }
    }

    /// <summary>
    /// Property lists and their XML form: each dictionary is one element of attributes under the
    /// Configuration root.
    /// </summary>
    public static class Utils
    {
        public static XmlDocument GetPropertiesXMLDocument(List<Dictionary<object, object>> properties)
        {
            var doc = new XmlDocument();
            XmlElement root = doc.CreateElement(XMLTags.CONFIGURATION);
            doc.AppendChild(root);
            foreach (var entry in properties)
            {
                XmlElement element = doc.CreateElement("Properties");
                foreach (var pair in entry)
                {
                    element.SetAttribute(pair.Key.ToString(), pair.Value?.ToString());
                }
                root.AppendChild(element);
            }
            return doc;
        }

        public static List<Dictionary<object, object>> GetPropertiesXMLDocument(XmlDocument doc)
        {
            var list = new List<Dictionary<object, object>>();
            if (doc?.DocumentElement == null)
            {
                return list;
            }
            foreach (XmlElement element in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                list.Add(element.Attributes.Cast<XmlAttribute>().ToDictionary(a => (object)a.Name, a => (object)a.Value));
            }
            return list;
        }
    }
}
