// Stand-in for System.Web.Http.WebHost.HttpControllerHandler of Microsoft.AspNet.WebApi.WebHost (not
// served): turns the ASP.NET request into an HttpRequestMessage for GlobalConfiguration.DefaultServer
// and writes the HttpResponseMessage back. As in the real host, request.Properties["MS_HttpContext"]
// holds the HttpContextBase, and the request's principal is HttpContext.User.
using System.Linq;
using System.Net.Http;
using System.Security.Principal;
using System.Threading;
using System.Web.Http.Controllers;
using System.Web.Http.Hosting;
using System.Web.Http.Routing;

namespace System.Web.Http.WebHost
{
    public class HttpControllerHandler : IHttpHandler
    {
        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest( HttpContext context )
        {
            var contextBase = new HttpContextWrapper( context );
            using( var request = new HttpRequestMessage( new HttpMethod( context.Request.HttpMethod ), context.Request.Url ) )
            {
                request.Content = new StreamContent( context.Request.InputStream );
                foreach( string name in context.Request.Headers.AllKeys )
                {
                    string[] values = context.Request.Headers.GetValues( name );
                    if( !request.Headers.TryAddWithoutValidation( name, values ) )
                        request.Content.Headers.TryAddWithoutValidation( name, values );
                }
                request.Properties["MS_HttpContext"] = contextBase;
                request.Properties[HttpPropertyKeys.IsLocalKey] = new Lazy<bool>( () => context.Request.IsLocal );
                request.SetRequestContext( new WebHostRequestContext( contextBase, request ) { Configuration = GlobalConfiguration.Configuration } );

                var invoker = new HttpMessageInvoker( GlobalConfiguration.DefaultServer, false );
                using( HttpResponseMessage response = invoker.SendAsync( request, CancellationToken.None ).GetAwaiter().GetResult() )
                {
                    context.Response.StatusCode = (int)response.StatusCode;
                    if( response.ReasonPhrase != null )
                        context.Response.StatusDescription = response.ReasonPhrase;
                    foreach( var header in response.Headers )
                        context.Response.AppendHeader( header.Key, string.Join( ", ", header.Value ) );
                    if( response.Content != null )
                    {
                        foreach( var header in response.Content.Headers )
                        {
                            if( header.Key.Equals( "Content-Type", StringComparison.OrdinalIgnoreCase ) )
                                context.Response.ContentType = header.Value.First();
                            else if( !header.Key.Equals( "Content-Length", StringComparison.OrdinalIgnoreCase ) )
                                context.Response.AppendHeader( header.Key, string.Join( ", ", header.Value ) );
                        }
                        byte[] body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                        context.Response.OutputStream.Write( body, 0, body.Length );
                    }
                }
            }
        }

        /// <summary>
        /// The principal is the ASP.NET request's user; setting it sets that and the thread's.
        /// </summary>
        class WebHostRequestContext : HttpRequestContext
        {
            readonly HttpContextBase contextBase;

            public WebHostRequestContext( HttpContextBase contextBase, HttpRequestMessage request )
            {
                this.contextBase = contextBase;
                Url = new UrlHelper( request );
                VirtualPathRoot = HttpRuntime.AppDomainAppVirtualPath ?? "/";
                IsLocal = contextBase.Request.IsLocal;
            }

            public override IPrincipal Principal
            {
                get { return contextBase.User; }
                set
                {
                    contextBase.User = value;
                    Thread.CurrentPrincipal = value;
                }
            }
        }
    }
}
