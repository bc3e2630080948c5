using System.Web;
using Owin;
using System.Web.Http;
using System.ServiceProcess;
using System.Runtime.CompilerServices;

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
        }
    }
}
