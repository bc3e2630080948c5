/*
 * Mirrors the server library's ConnectedClientInfo field for field, without the Serializable
 * attribute, as the shape the REST routes send for a connected client.
 */
using System;

namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A client connected to the server.
    /// </summary>
    public class ConnectedClientInfo
    {
        public Guid ConnectionGuid { get; set; }

        public string ClientIP { get; set; }

        public string ComputerName { get; set; }

        public int UserId { get; set; }

        public string UserName { get; set; }

        public int RemoteProcessId { get; set; }

        public string ClientVersion { get; set; }

        public DateTime ConnectTime { get; set; }

        public DateTime LastPing { get; set; }
    }
}
