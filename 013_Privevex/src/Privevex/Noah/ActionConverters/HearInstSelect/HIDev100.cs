/*
 * Holds one hearing-instrument device selection and converts it between a fixed binary layout and
 * XML elements. The record has a type name, serial number, ear-mold text, five short codes, a
 * reserved block and trailing extension bytes. HearInstSelect.ConvertData pairs binary Decode with
 * XML Encode, and XML Decode with binary Encode. The binary layout is a 41-byte type name, five
 * 16-bit codes, a 61-byte ear-mold text, a 21-byte serial number and 11 reserved bytes, 144 bytes
 * in all, followed by any extension bytes. The XML form orders and nests these fields differently.
 */
using Privevex.Noah.ActionConverters.Utility;

namespace Privevex.Noah.ActionConverters.HearInstSelect
{
    public class HIDev100
    {
        public short BatteryType;
        public short DeviceCategory;
        public byte[] extensiondata;
        public short EarMoldForm;
        public string EarMoldText;
        public byte[] Reserved;
        public string SerialNo;
        public short SoundCanalType;
        public string TypeName;
        public short VentType;

        internal void Decode(BlobReader br)
        {
            // The read order must match binary Encode exactly. The binary form carries no tags, so
            // swapping two reads would silently give the short codes each other's values.
            TypeName = br.ReadStringBytes(0x29);
            DeviceCategory = br.ReadInt16();
            VentType = br.ReadInt16();
            EarMoldForm = br.ReadInt16();
            SoundCanalType = br.ReadInt16();
            BatteryType = br.ReadInt16();
            EarMoldText = br.ReadStringBytes(0x3D);
            SerialNo = br.ReadStringBytes(0x15);
            Reserved = br.ReadBytes(11);
            // Everything after the 144 fixed bytes becomes extension data. If nothing follows, the
            // field is null rather than an empty array.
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
            // A null node leaves every field unchanged, so a fresh instance keeps null strings,
            // zero codes and null arrays.
            if (srcnode != null)
            {
                TypeName = Utility.NoahXmlReader.getElementData(srcnode, StringTable.Get(868073632 ^ 868083460), nsmgr);
                SerialNo = Utility.NoahXmlReader.getElementData(srcnode, StringTable.Get(-1201909631 << 3 ^ -1025334306), nsmgr);
                VentType = Utility.NoahXmlReader.getShortElement(srcnode, StringTable.Get(153769064 << 3 ^ 1230169502), nsmgr, (short) 0, 1);
                EarMoldForm = Utility.NoahXmlReader.getShortElement(srcnode, StringTable.Get(1129653793 ^ 1129668829), nsmgr, (short) 0, 1);
                EarMoldText = Utility.NoahXmlReader.getElementData(srcnode, StringTable.Get(-1530782635 ^ -1530766475), nsmgr);
                SoundCanalType = Utility.NoahXmlReader.getShortElement(srcnode, StringTable.Get(458628615 >> 6 ^ 7151420), nsmgr, (short) 0, 1);
                // Battery type and device category are read from inside their own wrapper
                // elements. When a wrapper is absent, the value is set to 0 rather than looked up.
                if (srcnode.SelectSingleNode(StringTable.Get(-230722765 ^ -230730545), nsmgr) != null)
                {
                    BatteryType = Utility.NoahXmlReader.getShortElement(srcnode.SelectSingleNode(StringTable.Get(-1918484123 ^ -1918474599), nsmgr), StringTable.Get(305966335 ^ 305956063), nsmgr, (short) 0, 1);
                }
                else
                {
                    BatteryType = 0;
                }
                if (srcnode.SelectSingleNode(StringTable.Get(763855651 << 3 ^ 1815895670), nsmgr) != null)
                {
                    DeviceCategory = Utility.NoahXmlReader.getShortElement(srcnode.SelectSingleNode(StringTable.Get(-1672958398 ^ -1672943316), nsmgr), StringTable.Get(-1078280813 ^ -1078265333), nsmgr, (short) 0, 1);
                }
                else
                {
                    DeviceCategory = 0;
                }
                Reserved = Utility.NoahXmlReader.GetBlobData(srcnode, StringTable.Get(1725419559 ^ 1725429867), nsmgr);
                extensiondata = Utility.NoahXmlReader.GetBlobData(srcnode, StringTable.Get(-697618895 ^ -697629093), nsmgr);
            }
        }

        internal void Encode(BlobWriter bw)
        {
            bw.WriteStringBytes(TypeName, 0x29);
            bw.Write(DeviceCategory);
            bw.Write(VentType);
            bw.Write(EarMoldForm);
            bw.Write(SoundCanalType);
            bw.Write(BatteryType);
            bw.WriteStringBytes(EarMoldText, 0x3D);
            bw.WriteStringBytes(SerialNo, 0x15);
            bw.WriteBytes(Reserved, 11);
            // Extension bytes go out with no length prefix; binary Decode reads them back by
            // taking everything to the end of the stream.
            if (extensiondata != null)
            {
                bw.Write(extensiondata);
            }
        }

        internal bool Encode(Utility.NoahXmlWriter stream)
        {
            // The XML order differs from the binary order. DeviceCategory is nested in a wrapper
            // right after TypeName, SerialNo follows it, and BatteryType is nested in a second
            // wrapper after SoundCanalType.
            stream.WriteElementString(StringTable.Get(unchecked(1205603827 + -411585130) ^ 794028841), TypeName, false);
            stream.WriteStartElement(StringTable.Get(unchecked(-(-786218263)) ^ 786234053));
            stream.WriteElementString(StringTable.Get(unchecked(1309031260 - -763241174) ^ 2072254912), (int) DeviceCategory, true);
            stream.WriteEndElement();
            stream.WriteElementString(StringTable.Get(1725419559 ^ 1725429999), SerialNo, false);
            stream.WriteElementString(StringTable.Get(1733860955 ^ 1733875321), (int) VentType, true);
            stream.WriteElementString(StringTable.Get(unchecked(-(319480852)) ^ -319466534), (int) EarMoldForm, true);
            stream.WriteElementString(StringTable.Get(~-1536157838 ^ 1536139485), EarMoldText, false);
            stream.WriteElementString(StringTable.Get(-473649837 << 1 ^ -947318068), (int) SoundCanalType, true);
            stream.WriteStartElement(StringTable.Get(2003700619 ^ 2003706735));
            stream.WriteElementString(StringTable.Get(-1201909631 << 3 ^ -1025331978), (int) BatteryType, true);
            stream.WriteEndElement();
            // A null or empty Reserved or extension block produces no element at all.
            if ((Reserved != null) && (Reserved.Length > 0))
            {
                stream.WriteBase64Element(StringTable.Get(1129653793 ^ 1129647873), Reserved);
            }
            if ((extensiondata != null) && (extensiondata.Length > 0))
            {
                stream.WriteBase64Element(StringTable.Get(-1086251460 ^ -1086245112), extensiondata);
            }
            // Every path here returns true; this method has no failure result.
            return true;
        }
    }
}
