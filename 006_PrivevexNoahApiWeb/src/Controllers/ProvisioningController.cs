using Privevex.Noah.Common;
using Privevex.Noah.Interface;
using Privevex.Noah.Public.Model;
using System;
using System.Net.Http;
using System.Web.Http;

namespace Privevex.Noah.Api.Web.Controllers
{
    /// <summary>
    /// There are no [Route] attributes here, so these actions are reached through convention
    /// routing. The method names Get, Post and Delete select the HTTP verb.
    /// </summary>
    [Authorize]
    public class ProvisioningController : ApiController
    {
        private readonly IBusinessManager _businessManager;

        /// <summary>
        /// The container supplies the business manager. The controller has no parameterless
        /// constructor.
        /// </summary>
        public ProvisioningController(IBusinessManager businessManager)
        {
        }

        /// <summary>
        /// Returns a RemoteHost Configuration class for a given id
        /// </summary>
        /// <param name="id">A Globally Unique ID for a RemoteHost (as String)</param>
        [FctVersion(Version = "1.0")]
        public RemoteHostConfig Get(System.Guid id)
        {
            return null;
        }

        /// <summary>
        /// Allows clients to request new configurations. This should only be available (and configured) for client running locally or possibly behind a VPN.
        /// </summary>
        /// <param name="request">A NewRemoteHostRequest Object</param>
        [FctVersion(Version = "1.0")]
        public HttpResponseMessage Post(NewRemoteHostRequest request)
        {
            return null;
        }

        /// <summary>
        /// Delete or invalidate a remote host profile 
        /// </summary>
        /// <param name="idG">The GUID of the profile that is to be deleted</param>
        [FctVersion(Version = "1.0")]
        public void Delete(string idG)
        {
        }
    }
}
