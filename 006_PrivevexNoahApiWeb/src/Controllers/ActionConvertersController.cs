/*
 * Exposes an authenticated GET endpoint at api/actionconverters that returns every ActionConverter
 * the business manager lists. It does this through the generic GetObjectList call rather than a
 * method specific to this type.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Net.Http;
using System.Web.Http;
using Privevex.Noah.Common;
using Privevex.Noah.Public.Model;
using Privevex.Noah.Interface;

namespace Privevex.Noah.Api.Web.Controllers
{
    [Authorize]
    public class ActionConvertersController : ApiController
    {
        private readonly IBusinessManager _businessManager;

        public ActionConvertersController(IBusinessManager businessManager)
        {
            _businessManager = businessManager;
        }

        /// <summary>
        /// There is no exception filter on this controller, so errors thrown here take the
        /// framework's default error handling.
        /// </summary>
        [Route("api/actionconverters")]
        [HttpGet]
        [FctVersion(Version = "1.0")]
        public List<ActionConverter> Get()
        {
            return _businessManager.GetObjectList<ActionConverter>();
        }
    }
}
