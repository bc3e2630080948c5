/*
 * Converts a payload of data type 3 or 4 between format codes 100, 200, 500 and 501. Formats 100
 * and 200 pass through as copies. Each of them becomes 500 XML through its own binary class,
 * RemData100 or RemData200, written under REM_DATA_ROOT with version and origin attributes. Format
 * 500 goes back by parsing that XML into the matching class and writing its binary form.
 * Conversions between 500 and 501 are handed to separate converter classes, the first matching
 * branch returns, and no match returns null.
 */
using System;
using System.Xml;
using System.Text;
using System.IO;
using Privevex.Noah.ActionConverters.Utility;
using System.Xml.Serialization;
using log4net;
using Privevex.Noah.ActionConverters.RemHit.RemHit100;
using Privevex.Noah.ActionConverters.RemHit.RemHit200;
using NoahActionConverters.RemHit;

namespace Privevex.Noah.ActionConverters.RemHit
{
    public class Rem
    {
        #region Static Func
        /// <summary>
        /// Convert data between different data formats.
        /// Format 100/200/500 <==> 500
        /// </summary>
        public static System.Byte[] ConvertData(System.Int16 dataType, System.Int16 fromFormat, System.Int16 toFormat, System.Byte[] publicData)
        {
            // Only data types 3 and 4 are accepted; for example, 5 throws with "Wrong data type
            // 0x0005".
            if (dataType != 3 
                && dataType != 4)
            {
                throw new System.ArgumentOutOfRangeException
                                        (string.Format("Wrong data type 0x{0:X4}", dataType));
            }
            // This check runs before any format test, so even the 500 to 501 path returns null for
            // an empty payload instead of reaching the converters.
            if (publicData == null || publicData.Length == 0) return null;

            if (Utils.IsOfDataFormat(fromFormat, 100) && toFormat == 200)
            {
                // This is a copy, not a conversion: the 100 and 200 binaries are treated as
                // interchangeable, and the new array keeps the result apart from the caller's
                // input.
                return (byte[])publicData.Clone(); 
            }

            if (Utils.IsOfDataFormat(fromFormat, 200) && toFormat == 100)
            {
                return (byte[])publicData.Clone();
            }

            // Unlike Hit.ConvertData, each binary format has its own decoder, so the 100 and 200
            // branches differ in their data class and in the namespace pair written on the root.
            if (Utils.IsOfDataFormat(fromFormat, 100) && toFormat == 500)       //100 -> 500
            {
                using (BlobReader br = new BlobReader(new MemoryStream(publicData)))
                {
                    RemData100 data = new RemData100();
                    data.Decode(br);

                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (NoahXmlWriter w = new NoahXmlWriter(ms))
                        {
                            w.WriteStartDocument();
                            w.WriteStartElement(RemoteControlCommon.REM_DATA_ROOT);                  
                            w.WriteNS("M1U8button", "BSSijMgJ7yLUHEn_");                  
                            // The attributes come after the root start and before data.Encode so
                            // that they attach to the root; ConvertedFromDataStandard carries the
                            // caller's fromFormat, for example 100.
                            w.WriteAttributeString("Version", 500);                              
                            w.WriteAttributeString("ValidatedByNOAH", false);
                            w.WriteAttributeString("ConvertedFromDataStandard", fromFormat);    
                            data.Encode(w);                                
                            w.WriteEndElement();
                            w.WriteEndDocument();
                            w.Close();                     
                        }
                        // ToArray is taken after the writer has been closed and disposed, so the
                        // returned bytes hold the complete document.
                        return ms.ToArray();
                    }
                }                
            }

            if (Utils.IsOfDataFormat(fromFormat, 200) && toFormat == 500)       //200 -> 500
            {
                using (BlobReader br = new BlobReader(new MemoryStream(publicData)))
                {
                    RemData200 data = new RemData200();
                    data.Decode(br);

                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (NoahXmlWriter w = new NoahXmlWriter(ms))
                        {
                            w.WriteStartDocument();
                            w.WriteStartElement(RemoteControlCommon.REM_DATA_ROOT);
                            w.WriteNS("WECKbOMTuz", "Di41BM0moW");                  
                            w.WriteAttributeString("Version", 500);                              
                            w.WriteAttributeString("ValidatedByNOAH", false);
                            w.WriteAttributeString("ConvertedFromDataStandard", fromFormat);    
                            data.Encode(w);              
                            w.WriteEndElement();
                            w.WriteEndDocument();
                            w.Close();                           
                        }
                        return ms.ToArray();
                    }
                }                                
            }

            if (Utils.IsOfDataFormat(fromFormat, 500) && toFormat == 100)     //Decode;    //500->100
            {
                RemData100 data = new RemData100();
                // Decode XML data
                using (MemoryStream ms = new MemoryStream(publicData))
                {
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.Load(ms);

                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmldoc.NameTable);
                    // Both prefixes are bound to the empty namespace URI, and the same manager is
                    // passed to RemData100.Decode for its own lookups.
                    nsmgr.AddNamespace("HF6kHh8iMza", "");
                    nsmgr.AddNamespace("ns1", "");

                    XmlNode srcnode = xmldoc.SelectSingleNode(RemoteControlCommon.REM_DATA_ROOT, nsmgr);
                    // When the root element is absent, only a warning is logged and Decode still
                    // receives a null node.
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
                    // The BlobWriter's using block ends first, so ToArray sees everything Encode
                    // wrote.
                    return ms.ToArray();
                }
            } 
            else if (Utils.IsOfDataFormat(fromFormat, 500) && toFormat == 200)   //Decode 500 -> 200
            {
                // The else ties this branch to the one above, but both branches return, so the 501
                // checks below run only when neither of them matched.
                RemData200 data = new RemData200();
                // Decode XML data
                using (MemoryStream ms = new MemoryStream(publicData))
                {
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.Load(ms);

                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmldoc.NameTable);
                    nsmgr.AddNamespace("HF6kHh8iMza", "");
                    nsmgr.AddNamespace("ns1", "");

                    XmlNode srcnode = xmldoc.SelectSingleNode(RemoteControlCommon.REM_DATA_ROOT, nsmgr);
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
            // The 500 to 501 and 501 to 500 conversions are left entirely to the converter
            // classes, and whatever they return is passed back unchanged.
            if (Utils.IsOfDataFormat(fromFormat, 500) && toFormat == 501)  
            {
                ConvertRem500To501 converter = new ConvertRem500To501();
                return converter.Convert(publicData);
            }
            if (Utils.IsOfDataFormat(fromFormat, 501) && toFormat == 500)  
            {
                ConvertRem501To500 converter = new ConvertRem501To500();
                return converter.Convert(publicData);
            }

            // Reached by any toFormat other than 100, 200, 500 or 501, for example 300.
            return null;
        }

        #endregion

    }
}
