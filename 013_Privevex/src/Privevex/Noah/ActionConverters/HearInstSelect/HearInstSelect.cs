/*
 * Converts hearing-instrument selection data of types 129 and 130 between binary format 100 and
 * XML format 0x1F4 (500), with HIDev100 as the model in between. The 100-to-500 path decodes the
 * blob and writes an XML document: a root element, a namespace, three attributes, then the device
 * elements. The 500-to-100 path loads the XML, selects the device node through a registered
 * namespace prefix, and writes the binary blob.
 */
using System;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using Privevex.Noah.ActionConverters.Utility;

namespace Privevex.Noah.ActionConverters.HearInstSelect
{
    public class HearInstSelect
    {
        public static byte[] ConvertData(short dataType, short fromFormat,    short toFormat, byte[] publicData)
        {
            if (dataType != 129 && dataType != 130)
            {
                // An unsupported type throws before any format is examined, even for a format pair
                // that would otherwise return null.
                throw new System.ArgumentOutOfRangeException(String.Format(StringTable.Get(~947629141 ^ -947644748), dataType));
            }
            HIDev100 hdev;
            if (Utils.IsOfDataFormat(fromFormat, 100) && toFormat == 0x1F4)
            {
                using (BlobReader reader = new BlobReader(new MemoryStream(publicData)))
                {
                    hdev = new HIDev100();
                    hdev.Decode(reader);
                    
                    using (MemoryStream stream = new MemoryStream())
                    {
                        using (NoahXmlWriter writer2 = new NoahXmlWriter(stream))
                        {
                            writer2.WriteStartDocument();
                            writer2.WriteStartElement(StringTable.Get(1509237251 ^ 1509255033));
                            writer2.WriteNS(StringTable.Get(~618987889 ^ -618994530), StringTable.Get(-1357329710 ^ -1357344928));
                            // These attributes hold the target format 500, a false flag, and the
                            // source format number taken from fromFormat.
                            writer2.WriteAttributeString(StringTable.Get(549233993 ^ 549237183), 0x1F4);
                            writer2.WriteAttributeString(StringTable.Get(589396560 ^ 589393730), false);
                            writer2.WriteAttributeString(StringTable.Get(unchecked(-(319480852)) ^ -319480252), (int) fromFormat);
                            hdev.Encode(writer2);
                            writer2.WriteEndElement();
                            writer2.WriteEndDocument();
                            // Closing the writer here ensures the whole document is in the memory
                            // stream before ToArray copies it.
                            writer2.Close();
                        }
                        return stream.ToArray();
                    }
                }
            }
            else if (Utils.IsOfDataFormat(fromFormat, 0x1F4) && toFormat == 100)
            {
                hdev = new HIDev100();
                using (MemoryStream stream2 = new MemoryStream(publicData))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(stream2);
                    XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
                    ns.AddNamespace(StringTable.Get(24162323 ^ 24156761), StringTable.Get(385027752 ^ 385043226));
                    XmlNode node = doc.SelectSingleNode(StringTable.Get(~2067172313 ^ -2067189202), ns);
                    // A missing node is only logged. Decode then gets null, the device keeps its
                    // default fields, and a blob encoded from those defaults is still returned.
                    if (node == null)
                    {
                        log4net.l.log.WarnFormat(StringTable.Get(-697618895 ^ -697603971), new object[] { dataType, fromFormat, toFormat });
                    }
                    hdev.Decode(node, ns);
                }
                using (MemoryStream stream = new MemoryStream())
                {
                    // Disposing the writer before ToArray ensures every byte is in the stream.
                    // MemoryStream.ToArray still works after the stream is closed.
                    using (BlobWriter writer = new BlobWriter(stream))
                    {
                        hdev.Encode(writer);
                    }
                    return stream.ToArray();
                }
            }
            // Any other format pair yields null instead of an exception.
            return null;
        }
    }
}
