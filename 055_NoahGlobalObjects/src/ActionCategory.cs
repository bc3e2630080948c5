using System;

namespace NoahGlobalObjects
{
    /// <summary>
    /// A global object: the category of an action (audiogram, fitting ...), by its code.
    /// </summary>
    [Serializable]
    public class ActionCategory
    {
        public short Code { get; set; }

        public string Name { get; set; }
    }
}
