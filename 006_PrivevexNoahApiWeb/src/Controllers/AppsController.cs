/*
 * Registers and unregisters apps for authenticated callers, passing the request data straight to
 * the business manager. Errors become JSON 400 responses through NoahMobileExceptionFilter.
 */
using System;
using System.Data.Entity;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Privevex.Noah.Common;
using Privevex.Noah.Public.Model;
using Privevex.Noah.Interface;

namespace Privevex.Noah.Api.Web.Controllers
{
    [Authorize]
    [NoahMobileExceptionFilter]
    public class AppsController : ApiController
    {
        private readonly IBusinessManager _businessManager;

        public AppsController(IBusinessManager businessManager)
        {
            _businessManager = businessManager;
        }

        /// <summary>
        /// No Route or verb attribute is set, so Web API matches these actions to POST and DELETE
        /// by their method names.
        /// </summary>
        [FctVersion(Version = "1.0")]
        public HttpResponseMessage Post(AppRegInfo appsRegistration)
        {
            _businessManager.RegisterApps(appsRegistration);
            // The 201 response carries no body, so the caller does not get back any identifier for
            // the registration.
            return Request.CreateResponse(HttpStatusCode.Created);
        }

        [FctVersion(Version = "1.0")]
        public HttpResponseMessage Delete(int id)
        {
            _businessManager.UnRegisterApps(id);
            return Request.CreateResponse(HttpStatusCode.OK);
        }
    }
}
