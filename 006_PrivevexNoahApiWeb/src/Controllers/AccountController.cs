/*
 * Registers the app's own users. Register checks that the two passwords agree, then asks the
 * injected user manager to create a user whose user name is the email. It answers 400 with the
 * manager's errors joined by spaces when the manager refuses, and 200 otherwise.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.AspNet.Identity;
using Privevex.Noah.Api.Web.Models;

namespace Privevex.Noah.Api.Web.Controllers
{
    /// <summary>
    /// The app's own accounts: a user registers here, then signs in at /Token.
    /// </summary>
    [Authorize]
    [RoutePrefix("api/Account")]
    public class AccountController : ApiController
    {
        private readonly UserManager<ApplicationUser> _userManager;

        /// <summary>
        /// Windsor supplies the single user manager that ControllersInstaller registers, so every
        /// request shares one user store.
        /// </summary>
        public AccountController(UserManager<ApplicationUser> userManager)
        {
            _userManager = userManager;
        }

        // POST api/Account/Register
        [AllowAnonymous]
        [Route("Register")]
        public async Task<IHttpActionResult> Register(RegisterBindingModel model)
        {
            if (model == null || model.Password != model.ConfirmPassword)
                return BadRequest("The password and confirmation password do not match.");

            IdentityResult result = await _userManager.CreateAsync(new ApplicationUser { UserName = model.Email }, model.Password);
            if (!result.Succeeded)
                return BadRequest(string.Join(" ", result.Errors));
            return Ok();
        }
    }
}
