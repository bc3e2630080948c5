using System;
using System.Runtime.InteropServices.ComTypes;

namespace NoahServerCore
{
    /// <summary>
    /// Wraps a COM IStream so factories get typed readers beside the IStream members.
    /// </summary>
    public class NoahCreateObjectFromStream : IStream
    {
        private IStream stream = null;

        public NoahCreateObjectFromStream(IStream stream)
        {
            this.stream = stream;
        }

        public void Clone(out IStream ppstm) { ppstm = null; }

        public void Commit(int grfCommitFlags) { }

        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { }

        public void LockRegion(long libOffset, long cb, int dwLockType) { }

        public void Read(byte[] pv, int cb, IntPtr pcbRead) { }

        public void Revert() { }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) { }

        public void SetSize(long libNewSize) { }

        public void Stat(out STATSTG pstatstg, int grfStatFlag) { pstatstg = new STATSTG(); }

        public void UnlockRegion(long libOffset, long cb, int dwLockType) { }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten) { }

        /// <summary>
        /// Typed readers for Load overrides; as shown, the numeric ones return 0 and GetString
        /// returns null.
        /// </summary>
        public UInt16 GetUInt16() { return 0; }

        public Int16 GetInt16() { return 0; }

        public Int32 GetInt32() { return 0; }

        public String GetString() { return null; }
    }

    abstract class ICreateObjectFromStream<T>
    {
        internal abstract T Load(NoahCreateObjectFromStream stream);
    }
}
