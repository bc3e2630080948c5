/*
 * Converts hearing-instrument fitting data of types 0x83 and 0x84 between binary format 100 and
 * XML format 0x1F4 (500), with HIFit100 as the model in between. The 100-to-500 path decodes the
 * blob and writes an XML document: a root element, a namespace, three attributes, then the
 * record's elements. The 500-to-100 path loads the XML, selects the record node through a
 * registered namespace prefix, and writes the binary blob.
 */
using System;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using Privevex.Noah.ActionConverters.Utility;

namespace Privevex.Noah.ActionConverters.HearInstFit
{
    public class HearInstFit
    {
        public static byte[] ConvertData(short dataType, short fromFormat, short toFormat, byte[] publicData)
        {
            // The type check runs before any format check, so a wrong type throws even for a
            // format pair that would otherwise return null.
            if (dataType != 0x83 && dataType != 0x84)
            {
                throw new System.ArgumentOutOfRangeException(String.Format(StringTable.Get(unchecked(1309031260 - -763241174) ^ 2072254136), dataType));
            }
            if (Utils.IsOfDataFormat(fromFormat, 100) && toFormat == 0x1F4)
            {
                using (BlobReader reader = new BlobReader(new MemoryStream(publicData)))
                {
                    HIFit100 hfit = new HIFit100();
                    hfit.Decode(reader);
                    using (MemoryStream stream = new MemoryStream())
                    {
                        using (NoahXmlWriter writer2 = new NoahXmlWriter(stream))
                        {
                            writer2.WriteStartDocument();
                            writer2.WriteStartElement(StringTable.Get(-46638159 ^ -46656681));
                            writer2.WriteNS(StringTable.Get(~682793845 ^ -682787174), StringTable.Get(1722347230 << 6 ^ -1438908774));
                            // These attributes hold the target format 500, a false flag, and the
                            // source format number taken from fromFormat.
                            writer2.WriteAttributeString(StringTable.Get(~947629141 ^ -947632292), 0x1F4);
                            writer2.WriteAttributeString(StringTable.Get(-606118956 ^ -606122298), false);
                            writer2.WriteAttributeString(StringTable.Get(~-2050636575 ^ 2050637494), (int) fromFormat);
                            hfit.Encode(writer2);
                            writer2.WriteEndElement();
                            writer2.WriteEndDocument();
                            // The writer is closed inside the using block so all XML has reached
                            // the memory stream before ToArray copies it.
                            writer2.Close();
                        }
                        return stream.ToArray();
                    }
                }
            }
            else if (Utils.IsOfDataFormat(fromFormat, 0x1F4) && toFormat == 100)
            {
                HIFit100 hfit2 = new HIFit100();
                using (MemoryStream stream2 = new MemoryStream(publicData))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(stream2);
                    XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
                    ns.AddNamespace(StringTable.Get(~947629141 ^ -947619360), StringTable.Get(1656971804 ^ 1656957702));
                    XmlNode node = doc.SelectSingleNode(StringTable.Get(1922883174 ^ 1922864906), ns);
                    // A missing node is only logged. Decode then receives null and leaves the
                    // record at its defaults, and a blob built from those defaults is still
                    // returned.
                    if (node == null)
                    {
                        log4net.l.log.WarnFormat(StringTable.Get(-156508177 ^ -156527037), new object[] { dataType, fromFormat, toFormat });
                    }
                    hfit2.Decode(node, ns);
                }
                using (MemoryStream stream = new MemoryStream())
                {
                    using (BlobWriter writer = new BlobWriter(stream))
                    {
                        hfit2.Encode(writer);
                    }
                    // ToArray runs after the writer is disposed, so all its output is in the
                    // stream. MemoryStream.ToArray works even if the stream was closed along with
                    // the writer.
                    return stream.ToArray();
                }
            }
            // Any format pair other than 100 to 500 or 500 to 100 ends here, and the caller gets
            // null rather than an exception.
            return null;
        }
    }
}
