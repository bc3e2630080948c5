/*
 * Static Serialize writes nothing, and Deserialize sets every out parameter to its default.
 */
using System;
using System.Linq.Expressions;

namespace CommonUtil
{
    public class FastViewSerializer
    {

        public static void Serialize(string filename, DateTime createDate, Byte[] data, int format, DateTime lastModifiedDate, int version)
        {
        }

        public static bool Deserialize(string filename, out DateTime createDate, out Byte[] data, out int format, out DateTime lastModifiedDate, out int version)
        {
            createDate = default(DateTime);
            data = null;
            format = 0;
            lastModifiedDate = default(DateTime);
            version = 0;
            // Callers get true while data is null and format and version are zero.
            return true;
        }
    }
}
