/*
 * Reads one module category record from the stream: an Int16 code, then its string name.
 */
using NoahGlobalObjects;

namespace NoahServerCore
{
    class CreateModuleCategory : ICreateObjectFromStream<ModuleCategory>
    {
        internal override ModuleCategory Load(NoahCreateObjectFromStream stream)
        {
            return new ModuleCategory { Code = stream.GetInt16(), Name = stream.GetString() };
        }
    }
}
