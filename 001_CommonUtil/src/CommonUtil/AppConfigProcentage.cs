/*
 * Declares a configuration section with name, value and link attributes, but each getter returns
 * null and each setter discards its value.
 */
using System.Configuration;

namespace CommonUtil
{
    public class AppConfigProcentage : ConfigurationSection
    {
        [ConfigurationProperty("name")]
        public string Name
        {
            get { return null; }
            set { }
        }

        [ConfigurationProperty("value")]
        public string Value
        {
            get { return null; }
            set { }
        }

        [ConfigurationProperty("link")]
        public string Link
        {
            get { return null; }
            set { }
        }

    }

}
