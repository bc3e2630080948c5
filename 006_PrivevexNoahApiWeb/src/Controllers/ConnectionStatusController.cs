/*
 * Receives a connection status report from an authenticated caller in the Cloud model form. It
 * converts the report to the public model before the business manager saves it.
 */
using System;
using System.Data.Entity;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Privevex.Noah.Cloud.Model;
using Privevex.Noah.Common;
using Privevex.Noah.Interface;
using Privevex.Noah.Public.Model;

namespace Privevex.Noah.Api.Web.Controllers
{
    [Authorize]
    public class ConnectionStatusController : ApiController
    {
        private readonly IBusinessManager _businessManager;

        public ConnectionStatusController(IBusinessManager businessManager)
        {
            _businessManager = businessManager;
        }

        [FctVersion(Version = "1.0")]
        public HttpResponseMessage Post(Cloud.Model.ConnectionStatus request)
        {
            _businessManager.SaveConnectionStatus(request.ToPublicModel());
            return Request.CreateResponse(HttpStatusCode.OK);
        }
    }
}
