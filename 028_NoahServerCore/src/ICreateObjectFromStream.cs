/*
 * Wraps a COM IStream so that record factories can read typed values from it. Every IStream member
 * forwards unchanged to the wrapped stream, and the added Get methods read exact byte counts
 * through Read. ICreateObjectFromStream is the abstract base of every record factory. Its Load
 * reads one record from the current position, so a factory must read fields in the order the
 * storage lays them out.
 */
using System;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace NoahServerCore
{
    public class NoahCreateObjectFromStream : IStream
    {
        private IStream stream = null;

        /// <summary>
        /// Several wrappers over one stream share its position, which is how GOCollection continues
        /// after the count with a second wrapper.
        /// </summary>
        public NoahCreateObjectFromStream(IStream stream)
        {
            this.stream = stream;
        }

        public void Clone(out IStream ppstm) { stream.Clone(out ppstm); }

        public void Commit(int grfCommitFlags) { stream.Commit(grfCommitFlags); }

        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { stream.CopyTo(pstm, cb, pcbRead, pcbWritten); }

        public void LockRegion(long libOffset, long cb, int dwLockType) { stream.LockRegion(libOffset, cb, dwLockType); }

        public void Read(byte[] pv, int cb, IntPtr pcbRead) { stream.Read(pv, cb, pcbRead); }

        public void Revert() { stream.Revert(); }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) { stream.Seek(dlibMove, dwOrigin, plibNewPosition); }

        public void SetSize(long libNewSize) { stream.SetSize(libNewSize); }

        public void Stat(out STATSTG pstatstg, int grfStatFlag) { stream.Stat(out pstatstg, grfStatFlag); }

        public void UnlockRegion(long libOffset, long cb, int dwLockType) { stream.UnlockRegion(libOffset, cb, dwLockType); }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten) { stream.Write(pv, cb, pcbWritten); }

        /// <summary>
        /// Typed readers for Load overrides: little-endian numbers; a string is its length in
        /// characters (Int32) and its UTF-16 characters. A stream that ends early throws.
        /// </summary>
        public UInt16 GetUInt16() { return BitConverter.ToUInt16(GetBytes(2), 0); }

        public Int16 GetInt16() { return BitConverter.ToInt16(GetBytes(2), 0); }

        public Int32 GetInt32() { return BitConverter.ToInt32(GetBytes(4), 0); }

        /// <summary>
        /// The Int32 length is read first and doubled into a byte count: a length of 3 reads 6
        /// bytes, and a length of 0 gives an empty string.
        /// </summary>
        public String GetString() { return Encoding.Unicode.GetString(GetBytes(GetInt32() * 2)); }

        private byte[] GetBytes(int count)
        {
            byte[] bytes = new byte[count];
            // Read writes the number of bytes it read into this 4-byte buffer; comparing that
            // number with the request turns a short read into EndOfStreamException. The finally
            // block frees the buffer even when Read or the check throws.
            IntPtr pcbRead = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(4);
            try
            {
                Read(bytes, count, pcbRead);
                if (System.Runtime.InteropServices.Marshal.ReadInt32(pcbRead) != count)
                    throw new EndOfStreamException("The global objects stream ends before its records do.");
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pcbRead);
            }
            return bytes;
        }
    }

    abstract class ICreateObjectFromStream<T>
    {
        internal abstract T Load(NoahCreateObjectFromStream stream);
    }
}
