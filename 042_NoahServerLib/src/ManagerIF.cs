using System;

namespace NoahServerLib
{
    /// <summary>
    /// Base of the managers' facades that the server hands to its clients over .NET Remoting:
    /// clients hold a proxy to each facade, which runs on the server.
    /// </summary>
    public abstract class ManagerIF : MarshalByRefObject
    {
    }
}
