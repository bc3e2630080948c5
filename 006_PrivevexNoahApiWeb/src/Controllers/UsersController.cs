/*
 * Returns the current user through GET api/users/current. The action passes no request data, so it
 * is GetCurrentUser that decides which user is "current".
 */
using System;
using System.Data.Entity;
using System.Net.Http;
using System.Web.Http;
using Privevex.Noah.Public.Model;
using Privevex.Noah.Common;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.AspNet.Identity.Owin;
using Privevex.Noah.Interface;
using System.Security.Principal;

namespace Privevex.Noah.Api.Web.Controllers
{
    public class UsersController : ApiController
    {
        private readonly IBusinessManager _businessManager;

        public UsersController(IBusinessManager businessManager)
        {
            _businessManager = businessManager;
        }

        /// <summary>
        /// The class has no Authorize attribute, so this action can be reached without
        /// authentication.
        /// </summary>
        [FctVersion(Version = "1.7")]
        [HttpGet]
        [Route("api/users/current")]
        public User GetCurrentUser()
        {
            return _businessManager.GetCurrentUser();
        }
    }
}
