using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Web.Http.Filters;
using Privevex.Noah.NoahServerRESTApi.Model;
using Privevex.Noah.NoahServerRESTModel;
using Microsoft.Owin;
using log4net;
using Privevex.Noah.NoahServerRESTModel.Infrastructure;

namespace Privevex.Noah.NoahServerRESTApi.Controllers
{
    /// <summary>
    /// Put on each controller class, so it runs for any exception an action throws and not for
    /// success replies.
    /// </summary>
    public class NoahMobileExceptionFilter : ExceptionFilterAttribute
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnException(HttpActionExecutedContext actionExecutedContext)
        {
            
        }
    }
}
