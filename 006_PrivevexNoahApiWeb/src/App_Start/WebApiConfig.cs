/*
 * Sets up the Web API pipeline. Controllers are created through the Windsor container, and every
 * request passes the bearer-token handler. After that, routes are matched in order: attribute
 * routes, then the Token route served by the handler's endpoint, then api/{controller}/{id}. The
 * container must already hold a UserManager<ApplicationUser>, because it is resolved here.
 */
using System;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using Castle.Windsor;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Privevex.Noah.Api.Web.IoC;
using Privevex.Noah.Api.Web.Models;

namespace Privevex.Noah.Api.Web
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config, IWindsorContainer container)
        {
            // Controllers come from the container, with the business manager it holds.
            config.Services.Replace(typeof(IHttpControllerActivator), new WindsorCompositionRoot(container));

            // Sign-in: a token from /Token for user name and password, then "Authorization: Bearer <token>".
            var userManager = container.Resolve<UserManager<ApplicationUser>>();
            // Issued tokens are valid for 14 days. The callback returns null for an unknown user
            // name or a wrong password; otherwise it returns an identity of the handler's
            // authentication type.
            var signIn = new BearerTokenSignInHandler(TimeSpan.FromDays(14), async (userName, password) =>
            {
                var user = await userManager.FindAsync(userName, password);
                return user == null ? null : await user.GenerateUserIdentityAsync(userManager, BearerTokenSignInHandler.AuthenticationType);
            });
            // As a message handler it sees every request, including the Token route below.
            config.MessageHandlers.Add(signIn);

            config.MapHttpAttributeRoutes();

            // The Token route is registered after the attribute routes and before the default API
            // route, so "Token" never falls through to a controller.
            config.Routes.MapHttpRoute(
                name: "Token",
                routeTemplate: "Token",
                defaults: null,
                constraints: null,
                handler: signIn.TokenEndpoint
            );

            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
        }
    }
}
