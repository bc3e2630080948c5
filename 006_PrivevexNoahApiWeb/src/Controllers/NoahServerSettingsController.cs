/*
 * Returns the server settings to an authenticated caller through GET api/noahserversettings.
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
    [NoahMobileExceptionFilter]
    public class NoahServerSettingsController : ApiController
    {
        private readonly IBusinessManager _businessManager;
        
        public NoahServerSettingsController(IBusinessManager businessManager)
        {
            _businessManager = businessManager;
        }

        [Route("api/noahserversettings")]
        [HttpGet]
       [FctVersion(Version = "1.0")]
        public NoahServerSettings Get()
        {
            // The settings come straight from the business manager, and any exception is turned
            // into a 400 by NoahMobileExceptionFilter.
            var serverSettings = _businessManager.GetNoahServerSettings();
            return serverSettings;
        }
    }
}
