/*
 * Holds four TToneAvg flag sets, two per ear, and converts them to and from the binary layouts and
 * XML. In binary each set is a single 16-bit value, and both binary layouts are the same. In XML
 * each set becomes a run of repeated elements, one per flag, which Decode ORs back together.
 */
using System;
using System.Xml;
using System.Xml.XPath;

namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// TToneAvgCalcValues
    /// This class contains calculation parameters for the pure-tone average (PTA) as well as any computed PTA values
    /// </summary>
    public class TToneAvgCalcValues : NoahObjectsCommon
    {
        private TToneAvg _LeftEar1;
        public TToneAvg LeftEar1
        {
            get { return _LeftEar1; }
            set { _LeftEar1 = value; }
        }

        private TToneAvg _LeftEar2;
        public TToneAvg LeftEar2
        {
            get { return _LeftEar2; }
            set { _LeftEar2 = value; }
        }

        private TToneAvg _RightEar1;
        public TToneAvg RightEar1
        {
            get { return _RightEar1; }
            set { _RightEar1 = value; }
        }

        private TToneAvg _RightEar2;
        public TToneAvg RightEar2
        {
            get { return _RightEar2; }
            set { _RightEar2 = value; }
        }

        /// <summary>
        /// XML Decode does not call this; a set with no elements there comes back as the zero value
        /// from ParseEnumFlags.
        /// </summary>
        public void SetDefault()
        {
            LeftEar1 = TToneAvg.Unknown;
            LeftEar2 = TToneAvg.Unknown;
            RightEar1 = TToneAvg.Unknown;
            RightEar2 = TToneAvg.Unknown;
        }

        public void Assign(TToneAvgCalcValues src)
        {
            BeginEdit();
            try
            {
                NotifyEnabled = false;
                InternalAssign(src);
            }
            finally
            {
                EndEdit();
            }
        }

        internal void InternalAssign(TToneAvgCalcValues src)
        {
            LeftEar1 = src.LeftEar1;
            LeftEar2 = src.LeftEar2;
            RightEar1 = src.RightEar1;
            RightEar2 = src.RightEar2;
        }

        public override void Decode(BlobReader br)
        {
            // The short is cast to ushort before the enum, so the sign bit is kept as an ordinary
            // flag bit: -32768 read here becomes 32768, with only bit 15 set. The short cast in
            // Encode writes the same 16 bits back.
            LeftEar1 = (TToneAvg)(ushort)br.ReadInt16();
            LeftEar2 = (TToneAvg)(ushort)br.ReadInt16();
            RightEar1 = (TToneAvg)(ushort)br.ReadInt16();
            RightEar2 = (TToneAvg)(ushort)br.ReadInt16();
        }

        public override void Encode(BlobWriter bw)
        {
            bw.WriteInt16((short)LeftEar1);
            bw.WriteInt16((short)LeftEar2);
            bw.WriteInt16((short)RightEar1);
            bw.WriteInt16((short)RightEar2);
        }

        /// <summary>
        /// Both layouts hold the same four values, so the 100 pair simply calls the full pair.
        /// </summary>
        override public void Decode100(BlobReader br)
        {
            Decode(br);
        }

        override public void Encode100(BlobWriter bw)
        {
            Encode(bw);
        }

        /// <summary>
        /// Tests every TToneAvg member except Unknown against v and writes one elementname element
        /// for each member whose bits are all set in v. Example: a v holding two member flags
        /// produces two sibling elements with the same name, one per flag name. Bits of v that
        /// match no member are not written and are lost on an XML round trip.
        /// </summary>
        private bool EnumFlagsToString(NoahXmlWriter stream, string elementname, TToneAvg v)
        {
            // One element per frequency in the average, holding the flag's name.
            bool bHasData = false;
            foreach (TToneAvg flag in Enum.GetValues(typeof(TToneAvg)))
            {
                if (flag != TToneAvg.Unknown && (v & flag) == flag)
                {
                    stream.WriteElementString(elementname, flag.ToString());
                    bHasData = true;
                }
            }
            return bHasData;
        }

        /// <summary>
        /// Starts from the enum's zero value and ORs in each element whose trimmed text Try2Parse
        /// accepts. Texts that do not parse are skipped, and an empty node list gives zero.
        /// </summary>
        private TToneAvg ParseEnumFlags(XmlNodeList nl)
        {
            TToneAvg result = new TToneAvg();
            foreach (XmlNode n in nl)
            {
                TToneAvg flag;
                if (result.Try2Parse(n.InnerText.Trim(), out flag))
                    result |= flag;
            }
            return result;
        }

        /// <summary>
        /// The |= operator evaluates all four calls, so every set is written even after an earlier
        /// one has reported data, where || would stop at the first true.
        /// </summary>
        override public bool Encode(NoahXmlWriter stream)
        {
            bool bHasData = false;
            bHasData |= EnumFlagsToString(stream, "leftear1", LeftEar1);
            bHasData |= EnumFlagsToString(stream, "leftear2", LeftEar2);
            bHasData |= EnumFlagsToString(stream, "rightear1", RightEar1);
            bHasData |= EnumFlagsToString(stream, "rightear2", RightEar2);
            return bHasData;
        }

        override public void Decode(System.Xml.XmlNode srcnode, System.Xml.XmlNamespaceManager nsmgr)
        {
            if (srcnode == null)
                return;
            LeftEar1 = ParseEnumFlags(srcnode.SelectNodes("leftear1", nsmgr));
            LeftEar2 = ParseEnumFlags(srcnode.SelectNodes("leftear2", nsmgr));
            RightEar1 = ParseEnumFlags(srcnode.SelectNodes("rightear1", nsmgr));
            RightEar2 = ParseEnumFlags(srcnode.SelectNodes("rightear2", nsmgr));
        }
    }
}
