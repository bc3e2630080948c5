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
            config.EnsureInitialized();

            appBuilder.UseWebApi( config );
        }
    }
}
