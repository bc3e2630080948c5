/*
 * Opens the Contents stream of one collection storage, reads its Int32 record count, then passes
 * that same stream to a factory once per record. Initialize must run before GetElements, because
 * it opens the stream and leaves its position just after the count. GetElements then reads the
 * records from that position.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;

namespace NoahServerCore
{
    class GOCollection
    {
        /// <summary>
        /// The stream of each collection's storage: the count (Int32), then the records.
        /// </summary>
        internal const string StreamName = "Contents";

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
            this.m_pStg = pStg;
            pStg.OpenStream(StreamName, IntPtr.Zero, CompoundFileStorage.STGM_READ | CompoundFileStorage.STGM_SHARE_EXCLUSIVE, 0, out this.pStr);
            // The Int32 count is widened into Int64. A negative count makes GetElements read no
            // records.
            this.m_lCount = new NoahCreateObjectFromStream(this.pStr).GetInt32();
        }

        internal void GetElements<T>(IList<T> objs, ICreateObjectFromStream<T> factory) where T : new()
        {
            var stream = new NoahCreateObjectFromStream(this.pStr);
            for (Int64 i = 0; i < this.m_lCount; i++)
                objs.Add(factory.Load(stream));
        }
    }
}
