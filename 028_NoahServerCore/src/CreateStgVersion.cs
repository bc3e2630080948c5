/*
 * Reads the storage's version record from the stream: a single Int32 holding the version number.
 */
using NoahGlobalObjects;
using CoreUtil;


namespace NoahServerCore
{
    class CreateStgVersion : ICreateObjectFromStream<StgVersion>
    {
        internal override StgVersion Load(NoahCreateObjectFromStream stream)
        {
            return new StgVersion { Version = stream.GetInt32() };
        }
    }
}
