/*
 * Tests the web API's sign-in and authorization through an ApiHost. Requests go out signed in
 * unless `signedIn: false` is passed or another token is given. The tests check answer bodies, the
 * 401 answer with its Bearer challenge, the `invalid_grant` error for a wrong password, and which
 * business-manager calls were recorded in `host.Data.Calls`.
 */
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Privevex.Noah.Api.Web.Controllers;
using Privevex.Noah.Public.Model;
using Xunit;

namespace Privevex.Noah.Api.Web.Tests
{
    public class SignInTests
    {
        [Fact]
        public void SignedInUserReachesMe()
        {
            using (var host = new ApiHost())
            {
                var response = host.Send(HttpMethod.Get, "api/me");
                Assert.Equal("authorized", host.Get<string>(response));
            }
        }

        [Fact]
        public void WithoutTokenAuthorizedRoutesAnswer401()
        {
            using (var host = new ApiHost())
            {
                // Each of these routes must need a signed-in user, and each must give the same 401
                // answer with a Bearer challenge.
                foreach (var url in new[] { "api/me", "api/patients", "api/noahserversettings", "api/apppermissions/1" })
                {
                    var response = host.Send(HttpMethod.Get, url, signedIn: false);
                    Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
                    Assert.Equal("Bearer", response.Headers.WwwAuthenticate.ToString());
                }
                // An empty call log shows that none of the refused requests reached the business
                // manager.
                Assert.Empty(host.Data.Calls);
            }
        }

        [Fact]
        public void WrongPasswordOrUnknownTokenIsRefused()
        {
            using (var host = new ApiHost())
            {
                var response = host.SignIn(ApiHost.UserName, "wrong");
                Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
                // `invalid_grant` is the standard OAuth 2.0 error code that the token endpoint
                // returns for wrong credentials.
                Assert.Equal("invalid_grant", (string)JObject.Parse(response.Content.ReadAsStringAsync().Result)["error"]);

                // A token that was never issued is refused in the same way as no token at all.
                Assert.Equal(HttpStatusCode.Unauthorized, host.Send(HttpMethod.Get, "api/me", token: "made-up").StatusCode);
            }
        }

        [Fact]
        public void CurrentUserComesFromTheBusinessManager()
        {
            using (var host = new ApiHost())
            {
                var user = host.Get<User>(host.Send(HttpMethod.Get, "api/users/current"));
                Assert.Equal(1, user.Id);
                Assert.Contains("GetCurrentUser", host.Data.Calls);
            }
        }

        [Fact]
        public void HomePageIsTitledApiWeb()
        {
            // The controller is built directly, without the host, and its action result is cast to
            // a view result to read the title.
            var result = (System.Web.Mvc.ViewResult)new HomeController().Index();
            Assert.Equal("Api Web", (string)result.ViewBag.Title);
        }
    }
}
