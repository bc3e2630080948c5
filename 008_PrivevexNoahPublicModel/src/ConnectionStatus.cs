/*
 * Whether a remote host was connected at TimeStamp.
 */
using System;

namespace Privevex.Noah.Public.Model
{
    public class ConnectionStatus
    {
        public Guid RemoteHostID { get; set; }

        public bool IsConnected { get; set; }

        public DateTime TimeStamp { get; set; }
    }
}
