using System;
using System.Configuration;
using System.IO;
using System.Xml;

namespace NoahDownLoaderCfgDb
{
    /// <summary>
    /// Reads the Noah configuration values (product name, installed version) from the configuration
    /// database file named by the "NoahCfgDatabase" app setting, as &lt;add key="" value=""/&gt; entries.
    /// </summary>
    public class NoahCfgDatabaseIF
    {
        private readonly XmlDocument document = new XmlDocument();

        public NoahCfgDatabaseIF()
        {
            document.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["NoahCfgDatabase"]));
        }

        public string GetValue(string key)
        {
            XmlElement entry = (XmlElement)document.SelectSingleNode(string.Format("//add[@key='{0}']", key));
            return entry == null ? null : entry.GetAttribute("value");
        }
    }
}
