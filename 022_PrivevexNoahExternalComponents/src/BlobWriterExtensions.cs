using System.Runtime.CompilerServices;

namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// Writes the audiogram records' fields in the widths BlobReader reads them.
    /// </summary>
    public static class BlobWriterExtensions
    {
        /// <summary>
        /// int16 values are stored as int32, the counterpart of BlobReader.ReadInt16.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteInt16(this BlobWriter bw, short value)
        {
            bw.Write((int)value);
        }
    }
}
