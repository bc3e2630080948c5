/*
 * Reads one action category record from the stream: an Int16 code, then its string name.
 */
using NoahGlobalObjects;

namespace NoahServerCore
{
    class CreateActionCategory : ICreateObjectFromStream<ActionCategory>
    {
        internal override ActionCategory Load(NoahCreateObjectFromStream stream)
        {
            return new ActionCategory { Code = stream.GetInt16(), Name = stream.GetString() };
        }
    }
}
