using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Linq;

namespace NoahDatabaseCoreCloud.Helpers
{
    /// <summary>
    /// Converts between bytes, Base64 text, serialized objects and XML.
    /// </summary>
    class ObjectSerializer
    {
        #region ToBase64
        internal static string ConvertToBase64String(byte[] bytes)
        {
            return null;
        }
        #endregion

        #region FromBase64
        internal static byte[] ConvertFromBase64String(string base64String)
        {
           return null;
        }
        #endregion

        #region FromBase64_Deserialize
        /// <summary>
        /// Reverses ObjectToString: Base64 text is decoded and then deserialized into an object.
        /// </summary>
        internal static object StringToObject(string base64String)
        {
            return null;
        }
        #endregion

        #region ToBase64_Serialize
        internal static string ObjectToString(object obj)
        {
            return null;
        }
        #endregion

        /// <summary>
        /// Reads a byte payload as an XML document.
        /// </summary>
        internal static XDocument ConvertBytesToXML(byte[] data)
        {
            return null;
        }
    }
}
