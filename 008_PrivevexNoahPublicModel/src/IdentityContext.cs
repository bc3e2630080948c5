using System;
using System.Net;

namespace Privevex.Noah.Public.Model
{
    /// <summary>
    /// Who calls: the signed-in user, the remote host that sent the request and its address.
    /// </summary>
    public class IdentityContext
    {
        public Guid RemoteHostID { get; set; }

        public string UserName { get; set; }

        public IPAddress ClientAddress { get; set; }
    }
}
