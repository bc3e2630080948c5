using System;
using System.Collections.Specialized;
using System.IO;
using System.Xml.Linq;
using PRIVEVEX.Noah.NoahSystemDBMaintenance;

namespace SettingsCollection
{
    /// <summary>
    /// Reads sections of the Noah settings files (configuration files of add key/value entries)
    /// and holds the database access that the repair run shares.
    /// </summary>
    public static class CoreSettingsAPI
    {
        public static ISQLAccess SQLAcess = null;

        /// <summary>
        /// Returns null when the file or the section is missing.
        /// </summary>
        public static NameValueCollection GetNameValueCollectionSection(string sSection, string sfilePath)
        {
            if (!File.Exists(sfilePath))
                return null;

            XElement element = null;
            foreach (XElement e in XDocument.Load(sfilePath).Descendants(sSection))
            {
                element = e;
                break;
            }
            if (element == null)
                return null;

            NameValueCollection section = new NameValueCollection();
            foreach (XElement add in element.Elements("add"))
                section[(string)add.Attribute("key")] = (string)add.Attribute("value");
            return section;
        }

        /// <summary>
        /// A missing section or key gives defaultvalue; log writes the value to the log.
        /// </summary>
        public static string GetValue(NameValueCollection section, string key, string defaultvalue, bool log)
        {
            string item = section == null ? null : section[key];
            if (item == null)
                item = defaultvalue;
            if (log)
                new AppException(key + " = " + item);
            return item;
        }
    }
}
