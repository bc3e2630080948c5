using log4net;
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace Privevex.Noah.ActionConverters.Utility
{
    /// <summary>
    /// Static helpers that read typed values from XmlNode attributes and child elements. Attribute
    /// readers take an attribute name; element readers take an XPath resolved through the namespace
    /// manager.
    /// </summary>
    public class NoahXmlReader
    {
        /// <summary>
        /// Logger instance
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Fixed culture so "dd/MM/yyyy" dates and decimal numbers parse the same way whatever the
        /// machine's regional settings are.
        /// </summary>
        static readonly CultureInfo MyCultureInfo = new CultureInfo("en-GB");

        /// <summary>
        /// Get the data of a Xml Node
        /// </summary>
        /// <param name="objNode">Node to read data from</param>
        /// <returns></returns>
        public static string getText(XmlNode objNode)
        {
            // For element nodes Value is null, so this returns text only for attribute, text and
            // similar nodes.
            return objNode.Value;
        }

        /// <summary>
        /// Get the data of an attribute of an Xml Node
        /// </summary>
        /// <param name="objNode">Node to read attribute from</param>
        /// <param name="AttributeName">The name of the attribute to read</param>
        /// <param name="bAllownull">If determines a return value if the attribute does not exist</param>
        /// <param name="MaxLength">Max data allowed for the specified attribute. Allows early truncation of large data</param>
        /// <returns></returns>
        public static string getAttributeData(XmlNode objNode, string AttributeName, bool bAllownull = true, int MaxLength = 0)
        {
            XmlNamedNodeMap attcoll = (objNode).Attributes;
            if (attcoll != null)
            {
                // Lookup is by qualified name, so a prefixed attribute needs its prefix in
                // AttributeName.
                XmlNode objAtt = attcoll.GetNamedItem(AttributeName);
                if (objAtt != null)
                {
                    string rVal = getText(objAtt);
                    // Ensure we dont read data too big for what we would like to store in noah
                    if (MaxLength != 0 && !String.IsNullOrEmpty(rVal))
                    {
                        if (rVal.Length > MaxLength)
                        {
                            return rVal.Substring(0, MaxLength);
                        }
                    }
                    return rVal;
                }
            }
            // A missing attribute, or a node with no attributes, gives null by default and "" when
            // bAllownull is false. A present but empty attribute always returns "".
            if (!bAllownull)
                return "";
            return null;
        }

        /// <summary>
        /// Get the data of an attribute of an Xml Node - With max length
        /// </summary>
        /// <param name="objNode">Node to read attribute from</param>
        /// <param name="AttributeName">The name of the attribute to read</param>
        /// <param name="MaxLength">Max data allowed for the specified attribute. Allows early truncation of large data</param>
        /// <returns></returns>
        public static string getAttributeData(XmlNode objNode, string AttributeName, int MaxLength)
        {
            // Only passes MaxLength on. Named arguments stop this overload from calling itself.
            return getAttributeData(objNode, AttributeName, bAllownull: true, MaxLength: MaxLength);
        }

        /// <summary>
        /// Get the data of a child (element) node of an Xml Node
        /// </summary>
        /// <param name="objNode">Node to read attribute from</param>
        /// <param name="ElementName">The name of the element to read</param>
        /// <param name="nsmgr"></param>
        /// <returns></returns>
        public static string getElementData(XmlNode objNode, string ElementName,XmlNamespaceManager nsmgr)
        {
            // A null node reads as empty text, so the typed element readers fall back to their
            // defaults.
            if (objNode == null)
            {
                return "";
            }
            // An empty or blank name reads the node's own text instead of a child.
            if (String.IsNullOrWhiteSpace(ElementName))
            {
                return objNode.InnerText;
            }
            // SelectSingleNode treats ElementName as XPath, so prefixed names only resolve if
            // nsmgr defines those prefixes.
            XmlNode node = objNode.SelectSingleNode(ElementName,nsmgr);
            if (node != null)
            {
                return node.InnerText;
            }
            return "";
        }

        /// <summary>
        /// Decodes base64 element text. Returns null when the text is missing or blank. Text that
        /// is not valid base64 throws FormatException to the caller.
        /// </summary>
        public static byte[] GetBlobData(XmlNode objNode, string ElementName, XmlNamespaceManager nsmgr)
        {
            string Img64 = getElementData(objNode, ElementName, nsmgr);
            if (!String.IsNullOrWhiteSpace(Img64))
                return Convert.FromBase64String(Img64);
            return null;
        }
        /// <summary>
        /// Gets the DateTime data of the Xml Node - Uses xxxx-xx-xxTxx:xx:xx or dd/MM/yyyy HH:mm:ss
        /// </summary>
        /// <param name="objNode">Node to read attribute from</param>
        /// <param name="ElementName">Element Name</param>
        /// <param name="nsmgr"></param>
        /// <returns></returns>
        public static DateTime getDateElement(XmlNode objNode, string ElementName, XmlNamespaceManager nsmgr)
        {
            // Returns DateTime.MinValue when the element is missing or blank, or when no format
            // matches. Parse failures are logged and not rethrown.
            DateTime dRet = DateTime.MinValue;
            try
            {
                string tmpData = getElementData(objNode, ElementName, nsmgr);
                if (!String.IsNullOrWhiteSpace(tmpData))
                {
                    // Only spaces and line breaks are trimmed; a tab around the value makes every
                    // format fail.
                    char[] trimchars = {' ', '\n', '\r'};
                    tmpData = tmpData.Trim(trimchars);
                    string[] formats = new[] { "dd/MM/yyyy HH:mm:ss",
                                                            "yyyy-MM-ddTHH:mm",
                                                            "yyyy-MM-ddTHH:mm:ss",
                                                            "yyyy-MM-ddTHH:mm:ss.fff",
                                                            "yyyy-MM-ddTHH:mm:ss.fffff",
                                                            "yyyy-MM-ddTHH:mm:ss.fffffff",
                                                            "yyyy-MM-ddTHH:mm:ssZ"
                                                          };
                    // Tries en-GB, then the current culture, then invariant. Only the last attempt
                    // throws, and the catch below turns that into MinValue.
                    if (!DateTime.TryParseExact(tmpData, formats, MyCultureInfo, DateTimeStyles.None, out dRet))
                        if (!DateTime.TryParseExact(tmpData, formats, CultureInfo.CurrentCulture, DateTimeStyles.None, out dRet))
                        {
                            dRet = DateTime.ParseExact(tmpData, formats, CultureInfo.InvariantCulture, DateTimeStyles.None);
                        }
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("Failed to convert DateElement", e);
            }
            return dRet;
        }

        /// <summary>
        /// Gets the DateTime data of the Xml Node - Uses xxxx-xx-xxTxx:xx:xx or dd/MM/yyyy HH:mm:ss
        /// </summary>
        /// <param name="objNode">Node to read attribute from</param>
        /// <param name="token">Attribute Name</param>
        /// <returns></returns>
        public static DateTime getDate(XmlNode objNode, string token)
        {
            // Reads either the node itself, when it is an attribute, or the named attribute of an
            // element.
            string tmpData = "";
            DateTime dRet = DateTime.MinValue;
            try
            {
                if (objNode.NodeType == XmlNodeType.Attribute)
                {
                    tmpData = objNode.Value;
                }
                else
                {
                    tmpData = getAttributeData(objNode, token);
                }
                // A missing attribute keeps MinValue. A present but empty value reaches
                // ParseExact, fails, and ends as MinValue through the catch.
                if (tmpData != null)
                {
                    char[] trimchars = {' ', '\n', '\r'};
                    tmpData = tmpData.Trim(trimchars);
                    // Unlike getDateElement, this list also accepts date-only values
                    // ("yyyy-MM-dd", "yyyy-M-d") but not minute-precision times.
                    string[] formats = {
                        "dd/MM/yyyy HH:mm:ss",
                        "yyyy-MM-dd",
                        "yyyy-M-d",
                        "yyyy-MM-ddTHH:mm:ss",
                        "yyyy-MM-ddTHH:mm:ssZ",
                        "yyyy-MM-ddTHH:mm:ss.fffffffff",
                        "yyyy-MM-ddTHH:mm:ss.fffffff"
                    };
                    if (!DateTime.TryParseExact(tmpData, formats, MyCultureInfo, DateTimeStyles.None, out dRet))
                        if (!DateTime.TryParseExact(tmpData, formats, CultureInfo.CurrentCulture, DateTimeStyles.None, out dRet))
                        {
                            dRet = DateTime.ParseExact(tmpData, formats, CultureInfo.InvariantCulture, DateTimeStyles.None);
                        }
                    // 30 Dec 1899 with any time of day is mapped to MinValue, so it reads the same
                    // as "no date".
                    if (dRet.Year == 1899 && dRet.Month == 12 && dRet.Day == 30)
                    {
                        dRet = DateTime.MinValue;
                    }
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("Failed to convert to Date [{0}]", tmpData, e);
            }
            return dRet;
        }

        /// <summary>
        /// Gets the boolean data of the Xml Node
        /// </summary>
        /// <param name="objNode">Node to read attribute from</param>
        /// <param name="token">Attribute Name</param>
        /// <param name="def">Default value if not found</param>
        /// <returns></returns>
        public static bool getBoolean(XmlNode objNode, string token, bool def)
        {
            // Unlike the date readers, the number, flag and Guid readers log and then rethrow, so
            // bad input stops the caller.
            string tmpData="";
            bool retval = def;
            try
            {
                tmpData = getAttributeData(objNode, token);
                if (tmpData != null)
                {
                    char[] trimchars = {' ', '\n', '\r'};
                    tmpData = tmpData.Trim(trimchars);
                    // Case-insensitive words. Any other non-empty text must be an Int16, where any
                    // nonzero value is true. Text that is not a number, or is outside
                    // -32768..32767, throws.
                    switch (tmpData.ToLower())
                    {
                        case "false":
                        case "no":
                            retval = false;
                            break;
                        case "yes":
                        case "true":
                            retval = true;
                            break;
                        default:
                            // An empty value after trimming keeps the default.
                            if (tmpData.Length > 0)
                                retval = (Convert.ToInt16(tmpData) != 0);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("Failed to convert to Bool [{0}][{1}]", token, tmpData, e);
                throw;
            }
            return retval;
        }

        /// <summary>
        /// Gets the short data of the Xml Node
        /// </summary>
        /// <param name="objNode">Node to read attribute from</param>
        /// <param name="token">Attribute Name</param>
        /// <param name="def">Default value if not found</param>
        /// <returns></returns>
        public static short getShort(XmlNode objNode, string token, short def)
        {
            string tmpData = "";
            short retval = def;
            try
            {
                tmpData = getAttributeData(objNode, token);
                if (tmpData != null)
                {
                    char[] trimchars = {' ', '\n', '\r'};
                    tmpData = tmpData.Trim(trimchars);
                    if (tmpData.Length > 0)
                        retval = Convert.ToInt16(tmpData);
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("Failed to convert to Short [{0}][{1}]", token, tmpData, e);
                throw;
            }
            return retval;
        }
        /// <summary>
        /// A missing or blank attribute returns a fresh random Guid rather than Guid.Empty, so each
        /// call gives a different value.
        /// </summary>
        public static Guid getGuid(XmlNode objNode, string token)
        {
            string tmpData="";
            Guid retval = Guid.NewGuid();
            try
            {
                tmpData = getAttributeData(objNode, token);
                if (tmpData != null)
                {
                    char[] trimchars = { ' ', '\n', '\r' };
                    tmpData = tmpData.Trim(trimchars);
                    if (tmpData.Length > 0)
                        retval = Guid.Parse(tmpData);
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("Failed to convert to Guid [{0}][{1}]", token, tmpData, e);
                throw;
            }
            return retval;
        }

        /// <summary>
        /// Gets the Int32 data of the Xml Node
        /// </summary>
        /// <param name="objNode">Node to read attribute from</param>
        /// <param name="token">Attribute Name</param>
        /// <param name="def">Default value if not found</param>
        /// <returns></returns>
        public static int getInt(XmlNode objNode, string token, int def)
        {
            string tmpData="";
            int retval = def;
            try
            {
                tmpData = getAttributeData(objNode, token);
                if (tmpData != null)
                {
                    char[] trimchars = {' ', '\n', '\r'};
                    tmpData = tmpData.Trim(trimchars);
                    if (tmpData.Length > 0)
                        retval = Convert.ToInt32(tmpData);
                }
            }
            catch (Exception e)
            {
                // The failure is logged twice, at Debug without the exception and at Error with
                // it.
                log.DebugFormat("Failed to convert to Int32 [{0}][{1}]", token, tmpData);
                log.ErrorFormat("Failed to convert to Int32 [{0}][{1}]", token, tmpData, e);
                throw;
            }
            return retval;
        }

        /// <summary>
        /// Get the data of a child (element) node of an Xml Node converting it into an Int32
        /// </summary>
        /// <param name="objNode">Node to read attribute from</param>
        /// <param name="token">The name of the element to convert to an Int32</param>
        /// <param name="nsmgr">NameSpace Manager</param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static int getIntElement(XmlNode objNode, string token, XmlNamespaceManager nsmgr, int def = 0)
        {
            string tmpData="";
            int retval = def;
            try
            {
                // getElementData never returns null, so a missing element reaches the empty-length
                // check and returns def.
                tmpData = getElementData(objNode, token, nsmgr);
                if (tmpData != null)
                {
                    char[] trimchars = {' ', '\n', '\r'};
                    tmpData = tmpData.Trim(trimchars);
                    if (tmpData.Length > 0)
                        retval = Convert.ToInt32(tmpData);
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("Failed to convert to Int [{0}][{1}]", token, tmpData, e);
                throw;
            }
            return retval;
        }

        /// <summary>
        /// Get the data converting it into an Int16
        /// </summary>
        /// <param name="objNode">Node to read attribute from</param>
        /// <param name="token">The name of the element to convert to a Short</param>
        /// <param name="nsmgr">NameSpace Manager</param>
        /// <param name="def">Default Value</param>
        /// <param name="Mulfactor">Multiplication factor to apply to the value</param>
        /// <returns></returns>
        public static short getShortElement(XmlNode objNode, string token, XmlNamespaceManager nsmgr, short def = 0,
            short Mulfactor = 1)
        {
            string tmpData="";
            short retval = def;
            try
            {
                tmpData = getElementData(objNode, token, nsmgr);
                if (tmpData != null)
                {
                    char[] trimchars = {' ', '\n', '\r'};
                    tmpData = tmpData.Trim(trimchars);
                    if (tmpData.Length > 0)
                        retval = Convert.ToInt16(double.Parse(tmpData, MyCultureInfo)*Mulfactor);
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("Failed to convert to Short [{0}][{1}]", token, tmpData, e);
                throw;
            }
            return retval;
        }

        /// <summary>
        /// Get the data converting it into an UInt16
        /// </summary>
        /// <param name="objNode">Node to read attribute from</param>
        /// <param name="token">The name of the element to convert to an UShort</param>
        /// <param name="nsmgr">NameSpace Manager</param>
        /// <param name="def">Default Value</param>
        /// <param name="Mulfactor">Multiplication factor to apply to the value</param>
        /// <returns></returns>
        public static ushort getUShortElement(XmlNode objNode, string token, XmlNamespaceManager nsmgr, ushort def = 0,
            short Mulfactor = 1)
        {
            string tmpData="";
            ushort retval = def;
            try
            {
                tmpData = getElementData(objNode, token, nsmgr);
                if (tmpData != null)
                {
                    char[] trimchars = {' ', '\n', '\r'};
                    tmpData = tmpData.Trim(trimchars);
                    if (tmpData.Length > 0)
                        retval = Convert.ToUInt16(double.Parse(tmpData, MyCultureInfo)*Mulfactor);
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("Failed to convert to UShort [{0}][{1}]", token, tmpData, e);
                throw;
            }
            return retval;
        }

        /// <summary>
        /// Get the data of a child (element) node of an Xml Node converting it into a bool
        /// </summary>
        /// <param name="objNode">Node to read attribute from</param>
        /// <param name="token">The name of the element to convert to a Bool</param>
        /// <param name="nsmgr">NameSpace Manager</param>
        /// <param name="def">Default Value</param>
        /// <returns></returns>
        public static bool getBooleanElement(XmlNode objNode, string token, XmlNamespaceManager nsmgr, bool def)
        {
            string tmpData="";
            bool retval = def;
            try
            {
                tmpData = getElementData(objNode, token, nsmgr);
                if (tmpData != null)
                {
                    char[] trimchars = {' ', '\n', '\r'};
                    tmpData = tmpData.Trim(trimchars);
                    // The writers give "yes" and "no" as well as "true" and "false".
                    if (tmpData.Length > 0)
                        retval = tmpData.Equals("yes", StringComparison.OrdinalIgnoreCase) || (!tmpData.Equals("no", StringComparison.OrdinalIgnoreCase) && Convert.ToBoolean(tmpData));
                }
            }
            catch
            {
                log.DebugFormat("Failed to convert to Boolean [{0}][{1}]", token, tmpData);
                throw;
            }
            return retval;
        }

        /// <summary>
        /// Get the data of a child (element) node of an Xml Node converting it into a Double
        /// </summary>
        /// <param name="objNode">Node to read attribute from</param>
        /// <param name="token">The name of the element to convert to a Double</param>
        /// <param name="nsmgr">NameSpace Manager</param>
        /// <param name="def">Default Value</param>
        /// <returns></returns>
        public static double getDoubleElement(XmlNode objNode, string token, XmlNamespaceManager nsmgr, double def = 0)
        {
            string tmpData="";
            double retval = def;
            try
            {
                tmpData = getElementData(objNode, token, nsmgr);
                if (tmpData != null)
                {
                    char[] trimchars = {' ', '\n', '\r'};
                    tmpData = tmpData.Trim(trimchars);
                    if (tmpData.Length > 0)
                        retval = double.Parse(tmpData, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("Failed to convert to Double [{0}][{1}]", token, tmpData, e);
                throw;
            }
            return retval;
        }
    }
}
