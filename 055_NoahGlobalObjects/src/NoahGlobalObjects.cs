using System;
using System.Collections.Generic;

namespace NoahGlobalObjects
{
    /// <summary>
    /// The global objects of one storage: its version and the lists of each kind.
    /// </summary>
    [Serializable]
    public class NoahGlobalObjects
    {
        public int Version { get; set; }

        public List<ActionCategory> ActionCategories { get; set; } = new List<ActionCategory>();

        public List<DataType> DataTypes { get; set; } = new List<DataType>();

        public List<Manufacturer> Manufacturers { get; set; } = new List<Manufacturer>();

        public List<ModuleCategory> ModuleCategories { get; set; } = new List<ModuleCategory>();

        public List<Protocol> Protocols { get; set; } = new List<Protocol>();
    }
}
