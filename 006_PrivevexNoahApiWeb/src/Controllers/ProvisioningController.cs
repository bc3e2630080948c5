using Privevex.Noah.Common;
using Privevex.Noah.Interface;
using Privevex.Noah.Public.Model;
using System;
using System.Net;
using Privevex.Noah.Api.Web.Business;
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
            _businessManager = businessManager;
        }

        private IRemoteHostProvisioning Provisioning
        {
            get
            {
                var provisioning = _businessManager as IRemoteHostProvisioning;
                if (provisioning == null)
                    throw new NoahException("The business manager provisions no remote hosts.");
                return provisioning;
            }
        }

        /// <summary>
        /// Returns a RemoteHost Configuration class for a given id
        /// </summary>
        /// <param name="id">A Globally Unique ID for a RemoteHost (as String)</param>
        [FctVersion(Version = "1.0")]
        public RemoteHostConfig Get(System.Guid id)
        {
            RemoteHostConfig config = Provisioning.GetRemoteHostConfig(id);
            if (config == null)
                throw new HttpResponseException(HttpStatusCode.NotFound);
            return config;
        }

        /// <summary>
        /// Allows clients to request new configurations. This should only be available (and configured) for client running locally or possibly behind a VPN.
        /// </summary>
        /// <param name="request">A NewRemoteHostRequest Object</param>
        [FctVersion(Version = "1.0")]
        public HttpResponseMessage Post(NewRemoteHostRequest request)
        {
            RemoteHostConfiguration config = Provisioning.NewRemoteHostConfig(request);
            return Request.CreateResponse(HttpStatusCode.Created, new RemoteHostConfig { RemoteHostID = config.RemoteHostID, Name = config.Name });
        }

        /// <summary>
        /// Delete or invalidate a remote host profile 
        /// </summary>
        /// <param name="idG">The GUID of the profile that is to be deleted</param>
        [FctVersion(Version = "1.0")]
        public void Delete(string idG)
        {
            if (!Provisioning.DeleteRemoteHostConfig(Guid.Parse(idG)))
                throw new HttpResponseException(HttpStatusCode.NotFound);
        }
    }
}
