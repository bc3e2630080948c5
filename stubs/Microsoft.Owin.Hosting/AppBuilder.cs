// Stand-in for Owin.Builder.AppBuilder of Microsoft.Owin (not served): keeps the middleware in
// order and composes them into one AppFunc ending in 404 Not Found.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Owin;

namespace Microsoft.Owin.Hosting
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    public class AppBuilder : IAppBuilder
    {
        readonly List<Func<AppFunc, AppFunc>> middleware = new List<Func<AppFunc, AppFunc>>();
        readonly IDictionary<string, object> properties;

        /// <summary>
        /// The property dictionary starts empty, while the library's builder puts
        /// builder.AddSignatureConversion and builder.DefaultApp into it.
        /// </summary>
        public AppBuilder() : this( new Dictionary<string, object>( StringComparer.Ordinal ) )
        {
        }

        AppBuilder( IDictionary<string, object> properties )
        {
            this.properties = properties;
        }

        public IDictionary<string, object> Properties
        {
            get { return properties; }
        }

        /// <summary>
        /// Takes middleware in the delegate form Func&lt;AppFunc, AppFunc&gt; only.
        /// </summary>
        public IAppBuilder Use( object middleware, params object[] args )
        {
            var component = middleware as Func<AppFunc, AppFunc>;
            if( component == null )
                throw new NotSupportedException( "Middleware of type " + ( middleware == null ? "null" : middleware.GetType().FullName ) + " is not supported" );
            this.middleware.Add( component );
            return this;
        }

        public object Build( Type returnType )
        {
            // Only the plain AppFunc can be built, while the library converts to other delegate
            // types.
            if( returnType != typeof( AppFunc ) )
                throw new NotSupportedException( "Only " + typeof( AppFunc ).FullName + " can be built" );

            AppFunc app = NotFound;
            for( int i = middleware.Count - 1; i >= 0; i-- )
                app = middleware[i]( app );
            return app;
        }

        public IAppBuilder New()
        {
            return new AppBuilder( properties );
        }

        static Task NotFound( IDictionary<string, object> environment )
        {
            environment["owin.ResponseStatusCode"] = 404;
            return Task.FromResult( 0 );
        }
    }
}
