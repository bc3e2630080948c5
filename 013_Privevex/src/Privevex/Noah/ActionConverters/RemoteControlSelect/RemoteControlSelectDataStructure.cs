/*
 * Maps a fixed-layout binary record of data type 133 to and from a format-500 XML document.
 * RCDev100 holds the record's fields and handles both encodings: its BlobReader and BlobWriter
 * overloads cover the binary layout, and its XmlNode and NoahXmlWriter overloads cover the XML
 * elements. RemoteControlSelect.ConvertData chooses a direction from the format codes, fills an
 * RCDev100 from the source encoding and writes it out in the other one. Only the 100 to 500 and
 * 500 to 100 directions are handled; any other direction returns null.
 */
using System;
using System.Xml;
using System.IO;
using Privevex.Noah.ActionConverters.Utility;
using System.Xml.Serialization;
using log4net;

namespace Privevex.Noah.ActionConverters.RemoteControlSelect
{
    public class RCDev100
    {
        public short BatteryType;
        /// <summary>
        /// Holds the bytes that follow the fixed fields, and is null when none remain, so the
        /// binary encoding then writes nothing after Reserved.
        /// </summary>
        public byte[] extensiondata;
        public byte[] Reserved;
        public string SerialNo;
        public string TypeName;
        /// <summary>
        /// BatteryType starts at -32767 and keeps that value if the XML Decode receives a null
        /// node; the strings and arrays stay null in that case.
        /// </summary>
        public RCDev100() { BatteryType = -32767; }
        internal void Decode(BlobReader br)
        {
            // The fixed layout is a 41-byte TypeName, a 21-byte SerialNo, an Int16 BatteryType and
            // 11 reserved bytes, 75 bytes in all, read in the same order that Encode(BlobWriter)
            // writes them.
            TypeName = br.ReadStringBytes(41);
            SerialNo = br.ReadStringBytes(21);
            BatteryType = br.ReadInt16();
            Reserved = br.ReadBytes(11);
            // Whatever follows the fixed part is kept: an 80-byte blob leaves 5 extension bytes,
            // while a 75-byte blob leaves none and stores null.
            long l = br.BaseStream.Length - br.BaseStream.Position;
            if (l > 0) { extensiondata = br.ReadBytes((int)l); } else { extensiondata = null; }
        }
        internal void Decode(System.Xml.XmlNode srcnode, System.Xml.XmlNamespaceManager nsmgr)
        {
            // A null node leaves every field at its constructor value.
            if (srcnode != null)
            {
                TypeName = NoahXmlReader.getElementData(srcnode, "TypeName", nsmgr);
                SerialNo = NoahXmlReader.getElementData(srcnode, "SerialNo", nsmgr);
                // Encoding nests BatteryType inside an outer BatteryType element, so the outer
                // node is selected here and passed to getShortElement with the inner name.
                BatteryType = NoahXmlReader.getShortElement(srcnode.SelectSingleNode("BatteryType", nsmgr), 
                                "BatteryType", nsmgr, 0, 1);
                Reserved = NoahXmlReader.GetBlobData(srcnode, "Reserved", nsmgr);
                extensiondata = NoahXmlReader.GetBlobData(srcnode, "extensiondata", nsmgr);
            }
        }
        internal void Encode(BlobWriter bw)
        {
            bw.WriteStringBytes(TypeName, 41);
            bw.WriteStringBytes(SerialNo, 21);
            bw.Write(BatteryType);
            // Reserved is written at its fixed 11-byte width and extensiondata is appended after
            // it, which restores the layout that Decode(BlobReader) reads.
            bw.WriteBytes(Reserved, 11);
            if (extensiondata != null) { bw.Write(extensiondata); }
        }
        internal bool Encode(Privevex.Noah.ActionConverters.Utility.NoahXmlWriter stream)
        {
            stream.WriteElementString("TypeName", 
                                        TypeName, 
                                        false);
            stream.WriteElementString("SerialNo", 
                                        SerialNo, 
                                        false);
            stream.WriteStartElement("BatteryType");
            stream.WriteElementString("BatteryType", 
                                        (int)BatteryType, 
                                        true);
            stream.WriteEndElement();
            // A null or empty byte array produces no element at all.
            if (Reserved != null && Reserved.Length > 0) 
                stream.WriteBase64Element("Reserved", Reserved); 
            if (extensiondata != null && extensiondata.Length > 0) 
                stream.WriteBase64Element("extensiondata", extensiondata); 
            // Returns true on every path; nothing in this method reports failure.
            return true;
        }
    }

    public class RemoteControlSelect
    {
        /// <summary>
        /// Convert data between different data formats.
        /// </summary>
        public static System.Byte[] ConvertData(System.Int16 dataType, System.Int16 fromFormat, System.Int16 toFormat, System.Byte[] publicData)
        {
            // Only data type 133 is accepted, and anything else throws with the value shown in
            // hex; for example, 134 becomes 0x0086.
            if (dataType != 133)
            {
                throw new System.ArgumentOutOfRangeException(string.Format("Wrong data type 0x{0:X4}", dataType));
            }
            if (Utility.Utils.IsOfDataFormat(fromFormat, 100) 
                && toFormat == 500)
            {
                RCDev100 data;

                using (BlobReader br = new BlobReader(new MemoryStream(publicData)))
                {
                    data = new RCDev100();
                    data.Decode(br);

                    using (MemoryStream ms = new MemoryStream())     
                    {
                        using (Privevex.Noah.ActionConverters.Utility.NoahXmlWriter w = new Privevex.Noah.ActionConverters.Utility.NoahXmlWriter(ms))  
                        {  
                            w.WriteStartDocument();  
                            w.WriteStartElement(          RemoteControlCommon.REFLECTANCE_DATA_ROOT);  
                            w.WriteNS(                    "Ke19QkMCPEkYpZkvC", "lzxd7H3HxVIUZZEGl");  
                            // The attributes come before data.Encode so that they sit on the root
                            // element.
                            w.WriteAttributeString("Version",        500);  
                            w.WriteAttributeString("ValidatedByNOAH", false);  
                            w.WriteAttributeString("ConvertedFromDataStandard",  fromFormat);  
                            data.Encode(w);  
                            w.WriteEndElement();  
                            w.WriteEndDocument();
                            w.Close();  
                        } // end of XMLWriter
                        return ms.ToArray();
                    }
                } // end of binaryReader
            }

            if (Utility.Utils.IsOfDataFormat(fromFormat, 500) && toFormat == 100)
            {
                RCDev100 data = new RCDev100();
                //Decode XML data
                using (MemoryStream ms = new MemoryStream(publicData))
                {
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.Load(ms);

                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmldoc.NameTable); 
                    // A single prefix is bound to the empty namespace URI, and RCDev100's element
                    // lookups reuse this manager.
                    nsmgr.AddNamespace("Ke19QkMCPEkYpZkvC", "");

                    XmlNode srcnode = xmldoc.SelectSingleNode(RemoteControlCommon.REFLECTANCE_DATA_ROOT, nsmgr); 
                    // A missing root is only logged; Decode then receives null, and the binary
                    // output is built from the constructor defaults.
                    if (srcnode == null)
                        LOG.log.WarnFormat("ConvertData xml data content is not type {0}/{1} to {2}", 
                                                dataType, fromFormat, toFormat);
                    data.Decode(srcnode, nsmgr);
                }
                //Encode data in bytes
                using (MemoryStream ms = new MemoryStream())     
                {
                    using (BlobWriter bw = new BlobWriter(ms))
                    {
                        data.Encode(bw); 
                    }
                    return ms.ToArray();
                }
            }
            // Any other direction, including 100 to 200, returns null.
            return null;
        }
    }
}
