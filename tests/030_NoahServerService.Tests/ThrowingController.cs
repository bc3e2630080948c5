using System;
using System.Net.Http;
using System.Web.Http;
using Privevex.Noah.NoahServerRESTApi.Controllers;

namespace NoahServerService.Tests
{
    /// <summary>
    /// An action of the REST API's kind that throws; Web API finds it in the loaded test assembly.
    /// </summary>
    [RoutePrefix( "api/tests" )]
    public class ThrowingController : BaseController
    {
        [Route( "throw" )]
        [HttpGet]
        public HttpResponseMessage Throw()
        {
            return TryHandle( () => { throw new InvalidOperationException( "thrown by the action" ); } );
        }
    }
}
