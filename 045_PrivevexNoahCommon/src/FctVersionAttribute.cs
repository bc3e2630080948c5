using System;

namespace Privevex.Noah.Common
{
    /// <summary>
    /// The API version in which a function first appeared.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor, AllowMultiple = false)]
    public class FctVersionAttribute : Attribute
    {
        public string Version { get; set; }
    }
}
