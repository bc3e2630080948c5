using System.Configuration;

namespace CommonUtil
{
    /// <summary>
    /// Represents POJO ConfigurationSection for Reading
    /// [AppConfigFormat500Validation] section from agent application configuration file.
    /// </summary>
    public class AppConfigFormat500Validation : ConfigurationSection
    {
        /// <summary>
        /// Reads [name] attribute from [AppConfigFormat500Validation] section.
        /// </summary>
        [ConfigurationProperty("name")]
        public string Name
        {
            // Returns null when the attribute is absent, since no default value is declared.
            get { return ((string)(base["name"])); }
            set { base["name"] = value; }
        }

        /// <summary>
        /// Reads [Flag] attribute from [AppConfigFormat500Validation] section.
        /// </summary>
        [ConfigurationProperty("Flag")]
        public string ValidationFlag
        {
            // Kept as a string, so callers must parse or compare the flag text themselves.
            get { return ((string)(base["Flag"])); }
            set { base["Flag"] = value; }
        }
    }
}
