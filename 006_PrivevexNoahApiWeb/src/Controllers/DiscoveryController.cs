/*
 * Answers a discovery request that names a customer and a connection preference. The current body
 * returns 200 with the customer name as its content.
 */
using System;
using System.Data.Entity;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Privevex.Noah.Common;
using Privevex.Noah.Public.Model;
using Privevex.Noah.Interface;
using log4net;
using System.Web;

namespace Privevex.Noah.Api.Web.Controllers
{
    /// <summary>
    /// This controller has no Authorize attribute, unlike most others here, so the route can be
    /// reached without signing in.
    /// </summary>
    [NoahMobileExceptionFilter]
    public class DiscoveryController : ApiController
    {
        private readonly IBusinessManager _businessManager;

        public DiscoveryController(IBusinessManager businessManager)
        {
            _businessManager = businessManager;
        }

        [FctVersion(Version = "1.0")]
        [System.Web.Http.Description.ResponseType(typeof(DiscoveryResponse))]
        [Route("api/discovery/{customername}/preference/{connectionpreference}")]
        [HttpGet]
        public HttpResponseMessage GetDiscoveryByName(string customername, ConnectionPreferenceType connectionpreference)
        {
            return Request.CreateResponse(HttpStatusCode.OK, customername);
        }
    }
}
