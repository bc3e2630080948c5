// Stand-in for Owin.WebApiAppBuilderExtensions of Microsoft.AspNet.WebApi.Owin (not served):
// adds Web API's HttpServer to the OWIN pipeline and disposes it when the host stops.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Owin;

namespace Owin
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    public static class WebApiAppBuilderExtensions
    {
        public static IAppBuilder UseWebApi( this IAppBuilder builder, HttpConfiguration configuration )
        {
            return builder.UseWebApi( new HttpServer( configuration ) );
        }

        public static IAppBuilder UseWebApi( this IAppBuilder builder, HttpServer httpServer )
        {
            object appDisposing;
            if( builder.Properties.TryGetValue( "host.OnAppDisposing", out appDisposing ) && appDisposing is CancellationToken )
                ( (CancellationToken)appDisposing ).Register( httpServer.Dispose );

            var adapter = new HttpMessageHandlerAdapter( httpServer );
            return builder.Use( new Func<AppFunc, AppFunc>( next => adapter.Invoke ) );
        }
    }
}
