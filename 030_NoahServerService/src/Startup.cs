using System.Web;
using Owin;
using System.Web.Http;
using System.ServiceProcess;
using System.Runtime.CompilerServices;
using Privevex.Noah.NoahServerRESTApi.Controllers;

namespace NoahServerService
{
    /// <summary>
    /// OWIN startup class; Configuration is where the application builder gets its middleware and
    /// routes.
    /// </summary>
    public class Startup
    {
        [MethodImpl( MethodImplOptions.NoInlining )]
        public void Configuration( IAppBuilder appBuilder )
        {
            HttpConfiguration config = new HttpConfiguration();

            // The controllers of the REST API carry their routes as attributes.
            config.MapHttpAttributeRoutes();
            // The models travel as JSON only.
            config.Formatters.Remove( config.Formatters.XmlFormatter );
            // Naming the filter also loads the controllers' assembly, where Web API looks for them.
            config.Filters.Add( new NoahMobileExceptionFilter() );
            // Web API looks through every loaded assembly; under Mono a type of a loaded WPF
            // assembly (023, through the business API) throws when asked, and is no controller.
            config.Services.Replace( typeof( System.Web.Http.Dispatcher.IHttpControllerTypeResolver ), new System.Web.Http.Dispatcher.DefaultHttpControllerTypeResolver( IsController ) );
            config.EnsureInitialized();

            appBuilder.UseWebApi( config );
        }

        private static bool IsController( System.Type type )
        {
            try
            {
                return type != null && type.IsClass && !type.IsAbstract && typeof( System.Web.Http.Controllers.IHttpController ).IsAssignableFrom( type )
                    && type.Name.Length > "Controller".Length && type.Name.EndsWith( "Controller", System.StringComparison.OrdinalIgnoreCase );
            }
            catch( System.TypeLoadException )
            {
                return false;
            }
        }
    }
}
