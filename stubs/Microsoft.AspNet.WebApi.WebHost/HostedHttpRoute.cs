// Stand-in for the hosted route of Microsoft.AspNet.WebApi.WebHost (not served): an ASP.NET route
// that matches where one of the Web API routes matches, and hands the request to HttpControllerHandler.
using System.Net.Http;
using System.Web.Http;
using System.Web.Routing;

namespace System.Web.Http.WebHost
{
    class HostedHttpRoute : RouteBase, IRouteHandler
    {
        readonly HttpConfiguration configuration;

        public HostedHttpRoute( HttpConfiguration configuration )
        {
            this.configuration = configuration;
        }

        public override RouteData GetRouteData( HttpContextBase httpContext )
        {
            using( var request = new HttpRequestMessage( new HttpMethod( httpContext.Request.HttpMethod ), httpContext.Request.Url ) )
            {
                if( configuration.Routes.GetRouteData( request ) == null )
                    return null;
            }
            return new RouteData( this, this );
        }

        public override VirtualPathData GetVirtualPath( RequestContext requestContext, RouteValueDictionary values )
        {
            return null;
        }

        public IHttpHandler GetHttpHandler( RequestContext requestContext )
        {
            return new HttpControllerHandler();
        }
    }
}
