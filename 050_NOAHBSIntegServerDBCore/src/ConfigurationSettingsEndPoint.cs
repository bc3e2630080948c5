using System.Collections.Generic;

namespace NOAHBSIntegServerDBCore
{
    /// <summary>
    /// One service endpoint: the port (and path) it listens on, its binding type and one or more
    /// binding configurations.
    /// </summary>
    public class ConfigurationSettingsEndPoint
    {
        public string Address { get; set; }

        public BindingTypes Binding { get; set; }

        public ContractTypes Contract { get; set; }

        public List<ConfigurationSettingsBinding> BindingConfiguration { get; set; } = new List<ConfigurationSettingsBinding>();
    }
}
