/*
 * Exposes two authenticated GET endpoints that return AppPermission lists for a mobile module: one
 * for its permissions and one for its required fields. The module is taken from the route as an
 * integer and handed to the business manager as a MobileModule.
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
    [NoahMobileExceptionFilter]
    public class AppPermissionsController : ApiController
    {
        private readonly IBusinessManager _businessManager;

        public AppPermissionsController(IBusinessManager businessManager)
        {
            _businessManager = businessManager;
        }

        [Route("api/apppermissions/{moduleid}")]
        [FctVersion(Version = "1.0")]
        [HttpGet]
        public List<AppPermission> GetMobileAppPermissions(int moduleid)
        {
            // Casting an int to an enum does not check it, so an id with no matching MobileModule
            // member still reaches the business manager unchanged.
            return _businessManager.GetMobileAppPermissions((MobileModule)moduleid);
        }

        /// <summary>
        /// The required fields come back as the same AppPermission type as the permissions list,
        /// but this route carries a separate version tag of 1.1.
        /// </summary>
        [Route("api/requiredfields/{moduleid}")]
        [FctVersion(Version = "1.1")]
        [HttpGet]
        public List<AppPermission> GetMobileAppRequiredFields(int moduleid)
        {
            return _businessManager.GetMobileAppRequiredFields((MobileModule)moduleid);
        }
    }

}
