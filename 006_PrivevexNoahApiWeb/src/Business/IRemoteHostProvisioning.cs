using System;
using Privevex.Noah.Public.Model;

namespace Privevex.Noah.Api.Web.Business
{
    /// <summary>
    /// The remote host configurations the provisioning controller hands out, kept by the business
    /// manager that relays to them.
    /// </summary>
    public interface IRemoteHostProvisioning
    {
        RemoteHostConfiguration NewRemoteHostConfig(NewRemoteHostRequest request);

        /// <summary>
        /// null when there is no such remote host.
        /// </summary>
        RemoteHostConfiguration GetRemoteHostConfig(Guid remoteHostID);

        bool DeleteRemoteHostConfig(Guid remoteHostID);
    }
}
