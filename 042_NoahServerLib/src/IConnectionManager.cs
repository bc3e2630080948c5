using System;

namespace NoahServerLib
{
    /// <summary>
    /// The clients connected to the server, by their connection guid.
    /// </summary>
    public interface IConnectionManager
    {
        bool Connect( ConnectedClientInfo clientInfo, INoahClient noahClient );

        bool Ping( Guid connectionGuid );

        bool Disconnect( Guid connectionGuid );

        ConnectedClientInfo[] ConnectedClients { get; }
    }
}
