// Stand-in for Microsoft.Owin.Hosting.WebApp (not served): creates the startup class, lets its
// Configuration(IAppBuilder) build the pipeline and serves it on the url over HttpListener.
using System;
using System.Reflection;
using System.Threading;
using Owin;

namespace Microsoft.Owin.Hosting
{
    public static class WebApp
    {
        /// <summary>
        /// Starts serving at once; disposing the result stops the listener, frees the port and
        /// signals host.OnAppDisposing.
        /// </summary>
        public static IDisposable Start<TStartup>( string url )
        {
            var appDisposing = new CancellationTokenSource();
            var builder = new AppBuilder();
            builder.Properties["host.OnAppDisposing"] = appDisposing.Token;

            MethodInfo configuration = typeof( TStartup ).GetMethod( "Configuration", new[] { typeof( IAppBuilder ) } );
            if( configuration == null )
                throw new MissingMethodException( typeof( TStartup ).FullName, "Configuration" );
            try
            {
                configuration.Invoke( configuration.IsStatic ? null : Activator.CreateInstance<TStartup>(), new object[] { builder } );
            }
            catch( TargetInvocationException ex )
            {
                appDisposing.Cancel();
                throw ex.InnerException;
            }

            var app = (Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>)builder.Build( typeof( Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task> ) );
            try
            {
                return new HttpListenerServer( url, app, appDisposing );
            }
            catch
            {
                appDisposing.Cancel();
                throw;
            }
        }
    }
}
