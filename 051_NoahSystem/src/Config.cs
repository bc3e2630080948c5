using System.Collections.Generic;
using Noah.models;
using NOAHBSIntegServerDBCore;

namespace Noah.web
{
    /// <summary>
    /// The web integration's configuration: export settings read from the settings file and the
    /// schema files (by conformance level) that received data is validated against.
    /// </summary>
    public class Config
    {
        private static Config instance;

        public static Config Instance
        {
            get
            {
                if (instance == null)
                    instance = new Config();
                return instance;
            }
        }

        public ExportConfigurationSettings ExportSettings { get; private set; } = new ExportConfigurationSettings();

        public SortedDictionary<int, string> SchemaArtefactsForWebIntegration { get; private set; } = new SortedDictionary<int, string>
        {
            { Constants.NOAHWSICONFORMANCELEVEL_LEVEL1, Constants.NOTE_SCHEMA_LEVEL1_FILE },
            { Constants.NOAHWSICONFORMANCELEVEL_LEVEL2a, Constants.NOTE_SCHEMA_LEVEL2_FILE },
            { Constants.NOAHWSICONFORMANCELEVEL_LEVEL2, Constants.PRIVATE_SCHEMA_LEVEL2_FILE_V3 }
        };
    }
}
