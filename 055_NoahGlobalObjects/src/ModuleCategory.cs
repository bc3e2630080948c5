using System;

namespace NoahGlobalObjects
{
    /// <summary>
    /// A global object: the category of a module (measurement, fitting ...), by its code.
    /// </summary>
    [Serializable]
    public class ModuleCategory
    {
        public short Code { get; set; }

        public string Name { get; set; }
    }
}
