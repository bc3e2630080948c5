/*
 * Builds the Windsor container once at start from the installers of every assembly in bin, and
 * gives it to the Web API configuration before the routes are registered. The static container
 * lives as long as the application and is disposed at its end, which releases the singletons it
 * holds.
 */
using System.Web;
using System.Web.Http;
using System.Web.Routing;
using Castle.Windsor;
using Castle.MicroKernel.Registration;
using Castle.Windsor.Installer;

namespace Privevex.Noah.Api.Web
{
    public class WebApiApplication : HttpApplication
    {
        private static IWindsorContainer container;

        protected void Application_Start()
        {
            // Installers of every assembly in bin: this one's controllers, and the business manager.
            container = new WindsorContainer().Install(FromAssembly.InDirectory(new AssemblyFilter(HttpRuntime.BinDirectory)));

            GlobalConfiguration.Configure(config => WebApiConfig.Register(config, container));
            RouteConfig.RegisterRoutes(RouteTable.Routes);
        }

        protected void Application_End()
        {
            container.Dispose();
        }
    }
}
