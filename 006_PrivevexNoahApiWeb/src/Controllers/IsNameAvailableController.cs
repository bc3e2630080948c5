/*
 * Checks, for an authenticated caller, whether a name is free. The Name, Id and TypeId from the
 * request go to the business manager, and the boolean it returns is wrapped in a
 * CheckNameResponse.
 */
using System;
using System.Data.Entity;
using System.Net.Http;
using System.Web.Http;
using Privevex.Noah.Common;
using Privevex.Noah.Public.Model;
using Privevex.Noah.Interface;

namespace Privevex.Noah.Api.Web.Controllers
{
    [Authorize]
    public class IsNameAvailableController : ApiController
    {
        private readonly IBusinessManager _businessManager;

        public IsNameAvailableController(IBusinessManager businessManager)
        {
            _businessManager = businessManager;
        }

        [FctVersion(Version = "1.0")]
        public HttpResponseMessage Post(CheckNameRequest request)
        {
            var name = request.Name;
            var id = request.Id;
            var type = request.TypeId;

            // The request's Id goes along with the name and type id, and IsNameAvailable decides
            // how it is used.
            var isAvailable = _businessManager.IsNameAvailable(name, id , type);

            CheckNameResponse responseMessage = new CheckNameResponse()
            {
                NameAvailable = isAvailable
            };

            // With no status code given, CreateResponse answers 200 and picks the format through
            // content negotiation.
            return Request.CreateResponse(responseMessage);
        }
    }
}
