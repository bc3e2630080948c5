/*
 * Writes fixed-width binary fields that mirror BlobReader's layout. Strings and byte arrays are
 * padded with zero bytes, or with zero UTF-16 units, up to a field width. It also writes
 * Int32-length-prefixed record strings and Int64 tick timestamps.
 */
using System;
using System.IO;
using System.Text;
using log4net;

namespace Privevex.Noah.ActionConverters.Utility
{
    public class BlobWriter : BinaryWriter
    {
        public BlobWriter(Stream s) : base(s)
        {
        }

        /// <summary>
        /// Padding is counted from s.Length, not from the number of encoded bytes. A null string
        /// writes count zero bytes. A string longer than count is written whole, not cut. Example:
        /// "AB" with count 5 writes 2 text bytes and 3 zero bytes.
        /// </summary>
        public void WriteStringBytes(string s, int count)
        {
            var writtenCount = 0;
            if (s != null)
            {
                writtenCount = s.Length;
                var so = Encoding.Default.GetBytes(s);
                Write(so);
            }

            while (writtenCount < count)
            {
                Write((byte)0x00);
                writtenCount++;
            }
        }

        /// <summary>
        /// Same padding rule for raw bytes: null writes count zeros, and data longer than count is
        /// written in full.
        /// </summary>
        public void WriteBytes(byte[] data, int count)
        {
            var writtenCount = 0;
            if (data != null)
            {
                Write(data);
                writtenCount = data.Length;
            }

            while (writtenCount < count)
            {
                Write((byte)0x00);
                writtenCount++;
            }
        }

        /// <summary>
        /// Writes UTF-16LE units followed by zero ushorts until count characters are reached.
        /// Example: "AB" with count 4 writes 4 text bytes and 4 padding bytes. Exceptions are
        /// logged and rethrown.
        /// </summary>
        public void WriteStringWChars(string s, int count)
        {
            try
            {
                var writtenCount = 0;
                if (s != null)
                {
                    writtenCount = s.Length;
                    var so = new UnicodeEncoding().GetBytes(s);
                    Write(so);
                }

                while (writtenCount < count)
                {
                    Write((ushort)0x0);
                    writtenCount++;
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(GetType()).ErrorFormat("Error writing blob.{0}", ex);
                throw;
            }
        }

        /// <summary>
        /// The UInt16 prefix is the character count that ReadStringWCharsWithLen reads back. A null
        /// s throws, and the exception is logged and rethrown. In an unchecked context a length
        /// over 65535 wraps in the cast.
        /// </summary>
        public void WriteStringWCharsWithLen(string s, int count)
        {
            try
            {
                var len = (ushort)s.Length;
                Write(len);
                WriteStringWChars(s, count);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(GetType()).ErrorFormat("Error writing blob{0}", ex);
                throw;
            }
        }

        /// <summary>
        /// A record string: its length in characters as Int32, then the characters in the writer's
        /// encoding (UTF-8). A null string is written as an empty one.
        /// </summary>
        public void WriteRecString(string s)
        {
            s = s ?? string.Empty;
            // The prefix counts characters, not bytes. Example: "é" writes 1 as the prefix but 2
            // UTF-8 bytes after it.
            Write(s.Length);
            Write(s.ToCharArray());
        }

        /// <summary>
        /// A timestamp: the ticks of the DateTime as Int64.
        /// </summary>
        public void WriteTimestamp(DateTime value)
        {
            // DateTime.Kind is not stored; only the tick count is written.
            Write(value.Ticks);
        }
    }
}
