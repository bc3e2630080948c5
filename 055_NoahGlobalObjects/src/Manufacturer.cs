using System;

namespace NoahGlobalObjects
{
    /// <summary>
    /// A global object: a manufacturer, by its id.
    /// </summary>
    [Serializable]
    public class Manufacturer
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
