using NoahGlobalObjects;

namespace NoahServerCore
{
    /// <summary>
    /// Builds a DataType from a storage stream for the global objects collection.
    /// </summary>
    class CreateDataType : ICreateObjectFromStream<DataType>
    {
        internal override DataType Load(NoahCreateObjectFromStream stream)
        {
            return null;
        }
    }
}
