/*
 * Offers a second route, api/hipaalogex, for adding a HIPAA log record; it reuses
 * HIPAALogController's static mapper and manager, so a record posted here goes to the same log and
 * gets the same true or false answer as a post to api/hipaalog.
 */
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Web.Http;
using System.Web.Http.Description;
using Privevex.Noah.NoahServerRESTModel;
using Privevex.Noah.NoahServerRESTModel.Infrastructure;
using Swashbuckle.Swagger.Annotations;

namespace Privevex.Noah.NoahServerRESTApi.Controllers
{
    [RoutePrefix("api/hipaalogex")]
    [NoahMobileExceptionFilter]
    [SwaggerResponse(HttpStatusCode.InternalServerError, Type = typeof(ExceptionResponce))]
    public class HIPAALogExController : BaseController
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("")]
        [HttpPost]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage PostRecord(HIPAALogRecord record)
        {
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK,
                HIPAALogController.HIPAALogManager.AddRecord(HIPAALogController.mapper.Map<NoahDataInterfaces.HIPAALogRec>(record))));
        }
    }
}
