/*
 * Reads one manufacturer record from the stream: an Int32 id, then its string name.
 */
using NoahGlobalObjects;

namespace NoahServerCore
{
    class CreateManufacturer : ICreateObjectFromStream<Manufacturer>
    {
        internal override Manufacturer Load(NoahCreateObjectFromStream stream)
        {
            return new Manufacturer { Id = stream.GetInt32(), Name = stream.GetString() };
        }
    }
}
