using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Web.Http;
using System.Web.Http.Description;
using Privevex.Noah.NoahServerRESTModel;
using Privevex.Noah.NoahServerRESTModel.Infrastructure;
using Privevex.Noah.NoahServerRESTModel.Requests;
using Privevex.Noah.NoahServerRESTModel.Responses;
using Swashbuckle.Swagger.Annotations;

namespace Privevex.Noah.NoahServerRESTApi.Controllers
{
    /// <summary>
    /// Routes under api/hipaalog for audit-log records, their archive, and backup and restore.
    /// </summary>
    [RoutePrefix("api/hipaalog")]
    [NoahMobileExceptionFilter]
    [SwaggerResponse(HttpStatusCode.InternalServerError, Type = typeof(ExceptionResponce))]
    public class HIPAALogController : BaseController
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("")]
        [HttpPost]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage PostRecord(HIPAALogRecord record)
        {
            return null;
        }

        /// <summary>
        /// Uses POST, not GET, so the paging and filter request can travel in the body.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("get-paged")]
        [HttpPost]
        [ResponseType(typeof(GetHIPAALogsResponse))]
        public HttpResponseMessage GetRecords([FromBody]GetHIPAALogs request)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("")]
        [HttpDelete]
        [ResponseType(typeof(int))]
        public HttpResponseMessage DeleteRecords(System.DateTime priorToDate)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("archived/count")]
        [HttpGet]
        [ResponseType(typeof(int))]
        public HttpResponseMessage GetArchivedCount(System.DateTime priorToDate)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("archived/get-paged")]
        [HttpPost]
        [ResponseType(typeof(GetHIPAALogsResponse))]
        public HttpResponseMessage GetArchivedRecords([FromBody] GetArchivedHIPAALogs request)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("archived-files")]
        [HttpGet]
        [ResponseType(typeof(string[]))]
        public HttpResponseMessage GetArchivedFiles()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("backup")]
        [HttpPost]
        [ResponseType(typeof(string))]
        public HttpResponseMessage Backup([FromBody]string path)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("restore-from-backup")]
        [HttpPost]
        [ResponseType(typeof(string))]
        public HttpResponseMessage RestoreFromBackup([FromBody]string path)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("capabilities")]
        [HttpGet]
        [ResponseType(typeof(short))]
        public HttpResponseMessage GetCapabilities()
        {
            return null;
        }
    }
}
