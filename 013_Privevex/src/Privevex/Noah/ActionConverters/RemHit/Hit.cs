/*
 * Converts a payload of data type 5 or 6 between format codes 100, 200 and 500. Formats 100 and
 * 200 are only copied into each other. Either one goes to 500 by decoding the binary with
 * HitData200 and writing it as XML under HIT_DATA_ROOT. Format 500 goes back by parsing that XML
 * into HitData200 and writing its binary form again. The branches are tried in order, the first
 * match returns, and a request no branch matches yields null.
 */
using System;
using System.Xml;
using System.IO;
using Privevex.Noah.ActionConverters.Utility;
using System.Xml.Serialization;
using log4net;
using Privevex.Noah.ActionConverters.RemHit.RemHit200;

namespace Privevex.Noah.ActionConverters.RemHit
{
    public class Hit
    {
        #region Static Func
        /// <summary>
        /// Convert data between different data formats.
        /// Format 100/200 <==> 500
        /// </summary>
        public static System.Byte[] ConvertData(System.Int16 dataType, System.Int16 fromFormat, System.Int16 toFormat, System.Byte[] publicData)
        {
            // Only data types 5 and 6 are accepted, and any other value throws before the payload
            // is looked at; for example, 7 gives "Wrong data type 0x0007".
            if (dataType != 5 
                && dataType != 6)
            {
                throw new System.ArgumentOutOfRangeException
                                        (string.Format("Wrong data type 0x{0:X4}", dataType));
            }
            // Null or empty input returns null for every format pair, so null can mean either an
            // empty input or an unsupported pair.
            if (publicData == null || publicData.Length == 0) return null;

            if (Utils.IsOfDataFormat(fromFormat, 100) && toFormat == 200)
            {
                // Clone returns a new array, so the caller can change the result without changing
                // publicData.
                return (byte[])publicData.Clone(); 
            }

            if (Utils.IsOfDataFormat(fromFormat, 200) && toFormat == 100)
            {
                return (byte[])publicData.Clone();
            }

            // Both binary formats use the same HitData200 decoder. If toFormat is not 500, this
            // block does nothing and control moves on to the XML branches below.
            if (Utils.IsOfDataFormat(fromFormat, 100) || Utils.IsOfDataFormat(fromFormat, 200))       //100,200
            {
                if (toFormat == 500)       //500
                {
                    using (BlobReader br = new BlobReader(new MemoryStream(publicData)))
                    {
                        HitData200 data = new HitData200();
                        data.Decode(br);

                        using (MemoryStream ms = new MemoryStream())
                        {
                            using (NoahXmlWriter w = new NoahXmlWriter(ms))
                            {
                                // The root start, the namespace and the three attributes are
                                // written before data.Encode so that they belong to the root
                                // element; ConvertedFromDataStandard records the caller's
                                // fromFormat, for example 200.
                                w.WriteStartDocument();
                                w.WriteStartElement(RemoteControlCommon.HIT_DATA_ROOT);                  
                                w.WriteNS("GehX1w1Jnf", "a");                  
                                w.WriteAttributeString("Version", 500);                  
                                w.WriteAttributeString("ValidatedByNOAH", false);                  
                                w.WriteAttributeString("ConvertedFromDataStandard", fromFormat);                  
                                data.Encode(w);                  
                                w.WriteEndElement();
                                w.WriteEndDocument();
                                w.Close();                  
                            }
                            // ToArray is read after w.Close() and the end of the writer's using
                            // block, so the whole document is already in ms.
                            return ms.ToArray();
                        }
                    }               
                }
            }

            if (Utils.IsOfDataFormat(fromFormat, 500) && toFormat == 100)     //Decode;    //500->100
            {
                HitData200 data = new HitData200();
                // Decode XML data
                using (MemoryStream ms = new MemoryStream(publicData))
                {
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.Load(ms);

                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmldoc.NameTable);
                    nsmgr.AddNamespace("riZnAeYl8plt05DY3", "");
                    nsmgr.AddNamespace("ns1", "");

                    XmlNode srcnode = xmldoc.SelectSingleNode(RemoteControlCommon.HIT_DATA_ROOT, nsmgr);
                    // A missing root is only logged as a warning, and Decode is still called with
                    // a null node, so the output then depends on how HitData200.Decode handles
                    // null.
                    if (srcnode == null)
                        LOG.log.WarnFormat("ConvertData xml data content is not type {0}/{1} to {2}", dataType, fromFormat, toFormat);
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
            else if (Utils.IsOfDataFormat(fromFormat, 500) && toFormat == 200)   //Decode 500 -> 200
            {
                // This branch parses the XML the same way as the 500 to 100 branch, and the same
                // HitData200 encoder produces the output.
                HitData200 data = new HitData200();
                // Decode XML data
                using (MemoryStream ms = new MemoryStream(publicData))
                {
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.Load(ms);

                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmldoc.NameTable);
                    nsmgr.AddNamespace("riZnAeYl8plt05DY3", "");
                    nsmgr.AddNamespace("ns1", "");

                    XmlNode srcnode = xmldoc.SelectSingleNode(RemoteControlCommon.HIT_DATA_ROOT, nsmgr);
                    if (srcnode == null)
                        LOG.log.WarnFormat("ConvertData xml data content is not type {0}/{1} to {2}", dataType, fromFormat, toFormat);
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
            // Reached by any toFormat other than 100, 200 or 500, for example 300.
            return null;
        }

        #endregion
    }
}
