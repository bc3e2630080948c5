// Stand-in for System.Web.Http.GlobalConfiguration of Microsoft.AspNet.WebApi.WebHost (not served):
// the application's one HttpConfiguration and HttpServer. On first use it adds a route to ASP.NET's
// RouteTable that takes every request matching a Web API route to HttpControllerHandler.
using System.Net.Http;
using System.Web.Http.WebHost;
using System.Web.Routing;

namespace System.Web.Http
{
    public static class GlobalConfiguration
    {
        static readonly Lazy<HttpConfiguration> configuration = new Lazy<HttpConfiguration>( () =>
        {
            var config = new HttpConfiguration( new HttpRouteCollection( HttpRuntime.AppDomainAppVirtualPath ?? "/" ) );
            RouteTable.Routes.Add( new HostedHttpRoute( config ) );
            return config;
        } );

        static readonly Lazy<HttpServer> defaultServer = new Lazy<HttpServer>( () => new HttpServer( Configuration ) );

        public static HttpConfiguration Configuration
        {
            get { return configuration.Value; }
        }

        public static HttpServer DefaultServer
        {
            get { return defaultServer.Value; }
        }

        public static void Configure( Action<HttpConfiguration> configurationCallback )
        {
            if( configurationCallback == null )
                throw new ArgumentNullException( "configurationCallback" );
            configurationCallback( Configuration );
            Configuration.EnsureInitialized();
        }
    }
}
