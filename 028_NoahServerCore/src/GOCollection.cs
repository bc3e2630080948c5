using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;

namespace NoahServerCore
{
    /// <summary>
    /// Holds one COM storage of global objects; m_lCount backs Count as a 64-bit value.
    /// </summary>
    class GOCollection
    {
        IStorage m_pStg = null;
        Int64 m_lCount;
        IStream pStr = null;

        /////////////////////////////////////////////////////////////////////////////////
        // PROPERTIES

        internal Int64 Count { get { return this.m_lCount; } }

        /////////////////////////////////////////////////////////////////////////////////
        // METHODS

        internal void Initialize(IStorage pStg)
        {
        }

        /// <summary>
        /// T must have a parameterless constructor (new() constraint); factory builds each element
        /// added to objs.
        /// </summary>
        internal void GetElements<T>(IList<T> objs, ICreateObjectFromStream<T> factory) where T : new()
        {
        }
    }
}
