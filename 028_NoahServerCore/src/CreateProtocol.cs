/*
 * Reads one protocol record from the stream: an Int16 code, then its string name, in that order.
 */
using NoahGlobalObjects;
using CommonUtil;
using CoreUtil;

namespace NoahServerCore
{
    class CreateProtocol : ICreateObjectFromStream<Protocol>
    {
        internal override Protocol Load(NoahCreateObjectFromStream stream)
        {
            return new Protocol { Code = stream.GetInt16(), Name = stream.GetString() };
        }
    }
}
