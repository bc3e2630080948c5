using System;
using System.Runtime.InteropServices;

namespace PatientManagerServer.ImportExport
{
    /// <summary>
    /// Header of an .nhax archive, stored in the blob at offset 0: the magic number and the offsets
    /// of the other sections. Fixed size, so the header can be rewritten in place.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct RootxSection
    {
        public long MagicNumber;
        public long PatientDirectoryOffset;
        public long UserOffset;
        public long MicsOffset;
    }

    internal static class Nha_utils
    {
        /// <summary>
        /// The bytes of a value type as it lies in memory.
        /// </summary>
        public static byte[] RawSerialize(object anything)
        {
            int size = Marshal.SizeOf(anything);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(anything, buffer, false);
                byte[] data = new byte[size];
                Marshal.Copy(buffer, data, 0, size);
                return data;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// The value of the given type from the bytes RawSerialize wrote.
        /// </summary>
        public static object RawDeserialize(byte[] rawData, Type anytype)
        {
            int size = Marshal.SizeOf(anytype);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(rawData, 0, buffer, size);
                return Marshal.PtrToStructure(buffer, anytype);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
