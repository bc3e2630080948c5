/*
 * A remote host's connection state at TimeStamp, given as a ConnectionStatusType value.
 */
using System;

namespace Privevex.Noah.Cloud.Model
{
    /// <summary>
    /// 远程主机的连接状态。
    /// </summary>
    public class ConnectionStatus
    {
        public Guid RemoteHostID { get; set; }

        public ConnectionStatusType Status { get; set; }

        public DateTime TimeStamp { get; set; }
    }
}
