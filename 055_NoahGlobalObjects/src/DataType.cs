using System;

namespace NoahGlobalObjects
{
    /// <summary>
    /// A global object: the data type of an action, by its code, with its chain of data formats.
    /// </summary>
    [Serializable]
    public class DataType
    {
        public short Code { get; set; }

        public string Name { get; set; }

        public short[] Formats { get; set; }
    }
}
