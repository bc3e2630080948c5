/*
 * Reads one data type record: an Int16 code, a string name, a UInt16 count of formats, then that
 * many Int16 format codes.
 */
using NoahGlobalObjects;

namespace NoahServerCore
{
    class CreateDataType : ICreateObjectFromStream<DataType>
    {
        internal override DataType Load(NoahCreateObjectFromStream stream)
        {
            var dataType = new DataType { Code = stream.GetInt16(), Name = stream.GetString() };
            // A count of zero gives an empty array, not null; being unsigned, the count is never
            // negative.
            dataType.Formats = new short[stream.GetUInt16()];
            for (int i = 0; i < dataType.Formats.Length; i++)
                dataType.Formats[i] = stream.GetInt16();
            return dataType;
        }
    }
}
