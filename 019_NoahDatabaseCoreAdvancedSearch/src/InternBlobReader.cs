/*
 * Reads a given number of bytes from a stream and decodes them as UTF-16 little-endian text.
 */
namespace NoahDatabaseCore.AdvancedSearch
{
    using System.IO;
    using System.Text;

    internal class InternBlobReader : BinaryReader
    {
        public InternBlobReader(Stream input) : base(input)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ReadStringBytes(int count)
        {
            // The count is in bytes, not characters, so 8 bytes yield 4 characters; near the end
            // of the stream, fewer bytes may come back.
            byte[] bytes = base.ReadBytes(count);
            if (bytes.Length != 0)
            {
                return Encoding.Unicode.GetString(bytes);
            }
            return string.Empty;
        }
    }
}
