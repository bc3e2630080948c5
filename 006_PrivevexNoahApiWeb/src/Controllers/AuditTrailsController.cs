/*
 * Accepts an audit log entry from an authenticated caller and passes it to the business manager.
 */
using System;
using System.Data.Entity;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Privevex.Noah.Common;
using Privevex.Noah.Interface;

namespace Privevex.Noah.Api.Web.Controllers
{
    [Authorize]
    [NoahMobileExceptionFilter]
    public class AudittrailsController : ApiController
    {
        private readonly IBusinessManager _businessManager;

        public AudittrailsController(IBusinessManager businessManager)
        {
            _businessManager = businessManager;
        }

        [FctVersion(Version = "1.0")]
        [Route("api/audittrails")]
        [HttpPost]
        public HttpResponseMessage Post([FromBody] string logEntry)
        {
            _businessManager.AuditLog(logEntry);

            // The reply is only sent if AuditLog returns without throwing, so a body of "added"
            // means the call finished.
            return Request.CreateResponse(HttpStatusCode.OK, "added");
        }
    }
}
