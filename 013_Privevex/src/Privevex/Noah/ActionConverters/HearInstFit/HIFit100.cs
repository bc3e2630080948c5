/*
 * Holds one hearing-instrument fitting record (an audiogram date, a reserved block and trailing
 * extension bytes) and converts it between a fixed binary layout and XML elements.
 * HearInstFit.ConvertData pairs binary Decode with XML Encode in one direction, and XML Decode
 * with binary Encode in the other. The binary layout is a 9-byte date string, then 11 reserved
 * bytes, then every remaining byte as extension data.
 */
using System;
using Privevex.Noah.ActionConverters.Utility;

namespace Privevex.Noah.ActionConverters.HearInstFit
{
    public class HIFit100
    {
        /// <summary>
        /// MinValue means no date. Binary Encode writes it as an empty string, and binary Decode
        /// maps any string shorter than 8 characters back to it.
        /// </summary>
        public System.DateTime DateOfAudiogram;
        public byte[] extensiondata;
        public byte[] Reserved;
        public string Reserved2;

        public HIFit100()
        {
            DateOfAudiogram = System.DateTime.MinValue;
        }

        internal void Decode(BlobReader br)
        {
            string s = br.ReadStringBytes(9);
            if (s.Length < 8)
            {
                DateOfAudiogram = System.DateTime.MinValue;
            }
            else
            {
                // Characters 0–3 are the year, 4–5 the month and 6–7 the day. A non-digit makes
                // short.Parse throw, and an impossible month or day makes the DateTime constructor
                // throw.
                DateTime dt = new DateTime(short.Parse(s.Substring(0, 4)), short.Parse(s.Substring(4, 2)), short.Parse(s.Substring(6, 2)));
                DateOfAudiogram = dt;
            }
            Reserved = br.ReadBytes(11);
            // Whatever follows the 20 fixed bytes is kept whole. If nothing follows, the field is
            // null rather than an empty array.
            long num = br.BaseStream.Length - br.BaseStream.Position;
            if (num > 0L)
            {
                extensiondata = br.ReadBytes((int) num);
            }
            else
            {
                extensiondata = null;
            }
        }

        internal void Decode(System.Xml.XmlNode srcnode, System.Xml.XmlNamespaceManager nsmgr)
        {
            // A null node leaves every field as it was, which on a fresh instance means a MinValue
            // date and null arrays.
            if (srcnode != null)
            {
                DateOfAudiogram = Utility.NoahXmlReader.getDateElement(srcnode, StringTable.Get(153769064 << 3 ^ 1230170490), nsmgr);
                Reserved = Utility.NoahXmlReader.GetBlobData(srcnode, StringTable.Get(1987779482 ^ 1987785686), nsmgr);
                extensiondata = Utility.NoahXmlReader.GetBlobData(srcnode, StringTable.Get(-200783979 ^ -200798733), nsmgr);
            }
        }

        internal void Encode(BlobWriter bw)
        {
            string text;
            if (DateOfAudiogram == System.DateTime.MinValue)
            {
                text = "";
            }
            else
            {
                text = DateOfAudiogram.Year.ToString(StringTable.Get(-200783979 ^ -200798963)) + DateOfAudiogram.Month.ToString(StringTable.Get(unchecked(1205603827 + -411585130) ^ 794003757)) + DateOfAudiogram.Day.ToString(StringTable.Get(unchecked(-1297230509 + -1775642445) ^ 1222108322));
            }
            bw.WriteStringBytes(text, 9);
            bw.WriteBytes(Reserved, 11);
            // Extension bytes have no length prefix; binary Decode recovers them only by reading
            // to the end of the stream.
            if (extensiondata != null)
            {
                bw.Write(extensiondata);
            }
        }

        internal bool Encode(Utility.NoahXmlWriter stream)
        {
            stream.WriteElementString(StringTable.Get(-1174759080 ^ -1174744076), DateOfAudiogram, false, false);
            if ((Reserved != null) && (Reserved.Length > 0))
            {
                stream.WriteBase64Element(StringTable.Get(1129653793 ^ 1129647873), Reserved);
            }
            if ((extensiondata != null) && (extensiondata.Length > 0))
            {
                stream.WriteBase64Element(StringTable.Get(-725040074 >> 5 ^ -22672145), extensiondata);
            }
            return true;
        }
    }
}
