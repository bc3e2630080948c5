/*
 * Plain data classes for account information. They describe external login providers, a user's
 * local and external logins, and whether a signed-in user has registered. They hold no logic, and
 * ManageInfoViewModel nests the login and provider classes as lists.
 */
using System.Collections.Generic;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using System.Security.Claims;

namespace Privevex.Noah.Api.Web.Models
{
    public class ExternalLoginViewModel
    {
        public string Name { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// State holds a value that goes along with the login request URL, and nothing in this
        /// class sets or checks it.
        /// </summary>
        public string State { get; set; }
    }

    public class ManageInfoViewModel
    {
        public string LocalLoginProvider { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// The collections are not given a default value, so they are null until they are assigned.
        /// </summary>
        public IEnumerable<UserLoginInfoViewModel> Logins { get; set; }

        public IEnumerable<ExternalLoginViewModel> ExternalLoginProviders { get; set; }
    }

    public class UserInfoViewModel
    {
        public string Email { get; set; }

        public bool HasRegistered { get; set; }

        public string LoginProvider { get; set; }
    }

    public class UserLoginInfoViewModel
    {
        public string LoginProvider { get; set; }

        public string ProviderKey { get; set; }
    }
}
