/*
 * Returns the fixed string "authorized", so a successful GET confirms that the caller's
 * credentials passed the Authorize check.
 */
using System.Data.Entity;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using Privevex.Noah.Common;

namespace Privevex.Noah.Api.Web.Controllers
{
    [Authorize]
    public class MeController : ApiController
    {
        public string Get()
        {
            return "authorized";
        }
    }
}
