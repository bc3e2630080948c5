using Privevex.Noah.Interface;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Privevex.Noah.Common;
using System;
using System.Web;
using Privevex.Noah.Cloud.Model;

namespace Privevex.Noah.Api.Web.Controllers
{
    /// <summary>
    /// This uses convention routing like ProvisioningController; Get, Post and Put map to the
    /// matching verbs.
    /// </summary>
    [Authorize]
    public class RemoteHostInfoController : ApiController
    {
        private readonly IBusinessManager _businessManager;

        public RemoteHostInfoController(IBusinessManager businessManager)
        {
            _businessManager = businessManager;
        }

        /// <summary>
        /// Returns a LocalRemoteHostInfo Configuration class for a given id
        /// </summary>
        /// <param name="id">A Globally Unique ID for a RemoteHost (as String)</param>
        /// <returns>LocalRemoteHostInfo</returns>
        [FctVersion(Version = "1.0")]
        public LocalRemoteHostInfo Get(System.Guid id)
        {
            return _businessManager.GetLocalRemoteHostInfo(id);
        }

        /// <summary>
        /// Update LocalRemoteHostInfo. This creates a new record because there is no unique Key in the LocalRemoteHostInfo table of each local remote
        /// </summary>
        [FctVersion(Version = "1.0")]
        public HttpResponseMessage Post(LocalRemoteHostInfo remoteHostInfo)
        {
            _businessManager.AddLocalRemoteHostInfo(remoteHostInfo);
            return Request.CreateResponse(HttpStatusCode.OK);
        }

        /// <summary>
        /// Update LocalRemoteHostInfo. This creates a new record because there is no unique Key in the LocalRemoteHostInfo table of each local remote
        /// </summary>
        [FctVersion(Version = "1.0")]
        public HttpResponseMessage Put(LocalRemoteHostInfo remoteHostInfo)
        {
            _businessManager.AddLocalRemoteHostInfo(remoteHostInfo);
            return Request.CreateResponse(HttpStatusCode.OK);
        }
    }
}
