using System;

namespace NoahGlobalObjects
{
    /// <summary>
    /// The version of a global objects storage.
    /// </summary>
    [Serializable]
    public class StgVersion
    {
        public int Version { get; set; }
    }
}
