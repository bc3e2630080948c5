/*
 * Reads fixed-width string fields from a binary stream. Single-byte strings use the system default
 * code page and are cut at the first NUL. UTF-16LE strings can optionally be preceded by a 16-bit
 * character count. Each wide read consumes the full field width whatever the text length, which
 * keeps the stream aligned for the next field. On an exception the wide readers log it and return
 * an empty string.
 */
using System;
using System.IO;
using System.Text;
using log4net;

namespace Privevex.Noah.ActionConverters.Utility
{
    public class BlobReader : BinaryReader
    {
        public BlobReader(Stream s) : base(s)
        {
        }

        /// <summary>
        /// Reads count bytes (fewer at end of stream) and keeps only the text before the first NUL.
        /// Example: the bytes A, B, 0, C give "AB".
        /// </summary>
        public string ReadStringBytes(int count)
        {
            var bytes = ReadBytes(count);
            return Encoding.Default.GetString(bytes).Split("\0".ToCharArray())[0];
        }

        public string ReadStringWChars(int count)
        {
            try
            {
                var bytes = ReadBytes(count * 2);
                var encoding = new UnicodeEncoding();
                return encoding.GetString(bytes);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(GetType()).ErrorFormat("Error reading blob.{0}", ex);
            }
            return "";
        }

        /// <summary>
        /// Consumes a UInt16 length and then always count*2 bytes, but decodes only the first len*2
        /// bytes and trims trailing NULs. A length greater than count is treated as 0 and yields
        /// "". Example: len 3, count 10 reads 2+20 bytes and decodes 6 of them.
        /// </summary>
        public string ReadStringWCharsWithLen(int count)
        {
            try
            {
                int len = ReadUInt16();
                if (len == -32767 || len > count)
                {
                    len = 0;
                }

                var effectiveLen = Math.Min(len * 2, count * 2);

                var array = ReadBytes(count * 2);
                var onlyvalidbytes = new byte[effectiveLen];

                for (var i = 0; i < effectiveLen; i++)
                {
                    onlyvalidbytes[i] = array[i];
                }

                var encoding = new UnicodeEncoding();
                var result = encoding.GetString(onlyvalidbytes).TrimEnd("\0".ToCharArray());
                return result;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(GetType()).ErrorFormat("Error reading blob{0}", ex);
            }
            return "";
        }

        public override short ReadInt16()
        {
            return base.ReadInt16();
        }
    }
}
