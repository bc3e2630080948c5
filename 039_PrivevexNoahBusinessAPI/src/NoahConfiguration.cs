using System;
using System.Collections.Generic;
using System.Linq;

namespace Privevex.Noah
{
    /// <summary>
    /// One named value of a configuration, at the level it is held on.
    /// </summary>
    [Serializable]
    public class NoahConfigurationProperty
    {
        public string Name;
        public string Value;
        public int Level;
    }

    /// <summary>
    /// A configuration as the server hands it out: its properties by level, level 0 being the
    /// configuration's own and each higher level one it inherits from (an integration's
    /// configuration inherits the global one).
    /// </summary>
    [Serializable]
    public class NoahConfiguration
    {
        public List<NoahConfigurationProperty> Properties = new List<NoahConfigurationProperty>();

        /// <summary>
        /// The property from the nearest level that holds it; null when no level does.
        /// </summary>
        public NoahConfigurationProperty GetPropertyByName(string name)
        {
            return GetPropertyByName(name, -1);
        }

        /// <summary>
        /// The property from the nearest level beyond the given one; null when none beyond it
        /// holds it.
        /// </summary>
        public NoahConfigurationProperty GetPropertyByName(string name, int level)
        {
            return Properties.Where(p => p.Name == name && p.Level > level).OrderBy(p => p.Level).FirstOrDefault();
        }
    }
}
