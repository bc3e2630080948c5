/*
 * The body of a registration; the email becomes the user name.
 */
namespace Privevex.Noah.Api.Web.Models
{
    public class RegisterBindingModel
    {
        public string Email { get; set; }

        public string Password { get; set; }

        public string ConfirmPassword { get; set; }
    }
}
