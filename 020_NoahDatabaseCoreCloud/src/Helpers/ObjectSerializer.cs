/*
 * Converts between objects, byte arrays, Base64 text and XML documents through in-memory streams.
 * ObjectToString serializes with BinaryFormatter and then Base64-encodes the bytes. StringToObject
 * decodes the Base64 and then deserializes, reversing those two steps.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Linq;

namespace NoahDatabaseCoreCloud.Helpers
{
    class ObjectSerializer
    {
        #region ToBase64
        internal static string ConvertToBase64String(byte[] bytes)
        {
            return System.Convert.ToBase64String(bytes);
        }
        #endregion

        #region FromBase64
        internal static byte[] ConvertFromBase64String(string base64String)
        {
           // Input that is null or not valid Base64 makes Convert throw, before any stream is
           // created.
           return System.Convert.FromBase64String(base64String);
        }
        #endregion

        #region FromBase64_Deserialize
        internal static object StringToObject(string base64String)
        {
            using (var stream = new System.IO.MemoryStream(ConvertFromBase64String(base64String)))
            {
                // Deserialize reads the whole graph before returning, so the object stays usable
                // after the using block disposes the stream.
                return new BinaryFormatter().Deserialize(stream);
            }
        }
        #endregion

        #region ToBase64_Serialize
        internal static string ObjectToString(object obj)
        {
            using (var stream = new System.IO.MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, obj);
                // ToArray copies all written bytes regardless of the stream position, so no rewind
                // is needed before encoding.
                return ConvertToBase64String(stream.ToArray());
            }
        }
        #endregion

        internal static XDocument ConvertBytesToXML(byte[] data)
        {
            using (var stream = new System.IO.MemoryStream(data))
            {
                // XDocument.Load reads the entire stream, so the document outlives the disposed
                // stream.
                return XDocument.Load(stream);
            }
        }
    }
}
