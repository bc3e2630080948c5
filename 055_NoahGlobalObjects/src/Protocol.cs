using System;

namespace NoahGlobalObjects
{
    /// <summary>
    /// A global object: a protocol modules speak, by its code.
    /// </summary>
    [Serializable]
    public class Protocol
    {
        public short Code { get; set; }

        public string Name { get; set; }
    }
}
