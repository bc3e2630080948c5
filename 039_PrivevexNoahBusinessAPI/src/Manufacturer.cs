using System;
using System.Collections.Generic;

namespace Privevex.Noah
{
    /// <summary>
    /// The keyed data blocks the server stores for one manufacturer.
    /// </summary>
    [Serializable]
    public class ManufacturerConfiguration
    {
        public Dictionary<string, byte[]> Configurations;
    }

    /// <summary>
    /// A manufacturer known to the server, with its configuration as it was read.
    /// </summary>
    [Serializable]
    public class Manufacturer
    {
        public int ID;
        public string Name;
        public ManufacturerConfiguration Configuration = new ManufacturerConfiguration();

        /// <summary>
        /// The API the manufacturer was read through; saving goes back through it.
        /// </summary>
        [NonSerialized]
        internal BusinessAPI.BusinessAPI BusinessApi;

        public ManufacturerConfiguration GetManufacturerConfig()
        {
            return Configuration;
        }

        /// <summary>
        /// Stores the configuration, as it is now, on the server.
        /// </summary>
        public void SaveManufacturerConfig()
        {
            BusinessApi.Request("SaveManufacturerConfig", ID, Configuration);
        }
    }
}
