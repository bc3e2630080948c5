/*
 * Where a remote host can be reached locally: its host name, address and port, keyed by its id.
 */
using System;

namespace Privevex.Noah.Cloud.Model
{
    /// <summary>
    /// 本地远程主机的地址信息。
    /// </summary>
    public class LocalRemoteHostInfo
    {
        public Guid RemoteHostID { get; set; }

        public string HostName { get; set; }

        public string Address { get; set; }

        public int Port { get; set; }
    }
}
