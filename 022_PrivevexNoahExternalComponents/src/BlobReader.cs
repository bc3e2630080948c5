/*
 * Extends BinaryReader with readers for fixed-count and length-prefixed strings, tick-based
 * timestamps and 16-bit integers stored in four bytes. Every method reads from the same stream
 * position, so fields must be read in the order they were written.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Privevex.Noah.ExternalComponents
{
    public class BlobReader : BinaryReader
    {
        public BlobReader(Stream input) : base(input)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ReadStringBytes(int count)
        {
            char[] charArray = new char[count];
            // Each byte becomes one char unchanged, so byte 0xE9 reads as U+00E9; no text decoding
            // is done.
            for (int i = 0; i < count; i++)
                charArray[i] = (char)ReadByte();
            return new string(charArray);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ReadStringWChars(int count)
        {
            char[] charArray = new char[count];
            // ReadChar decodes with the reader's encoding, so count is characters, not bytes; a
            // stream that ends early throws EndOfStreamException.
            for (int i = 0; i < count; i++)
                charArray[i] = ReadChar();
            return new string(charArray);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ReadStringWCharsWithLen(int count)
        {
            // The character count comes from this Int32 prefix.
            int len = ReadInt32();
            char[] charArray = new char[len];
            for (int i = 0; i < len; i++)
                charArray[i] = ReadChar();
            return new string(charArray);
        }

        /// <summary>
        /// A record string as BlobWriter.WriteRecString writes it: an Int32 character count, then
        /// the characters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ReadRecString()
        {
            // ReadChars returns fewer than len characters if the stream ends first, and a negative
            // len throws.
            int len = ReadInt32();
            return new string(ReadChars(len));
        }

        /// <summary>
        /// A timestamp as BlobWriter.WriteTimestamp writes it: the ticks as Int64.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DateTime ReadTimestamp()
        {
            return new DateTime(ReadInt64());
        }

        /// <summary>
        /// Reads four bytes and keeps the low 16 bits, so 70000 becomes 4464.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Int16 ReadInt16()
        {
            // int16 values are stored as int32
            return (Int16)base.ReadInt32();
        }
    }
}
