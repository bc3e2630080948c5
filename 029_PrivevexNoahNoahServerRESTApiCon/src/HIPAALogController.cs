/*
 * Serves the server's HIPAA audit log through the HIPAALogManager of the server core: records are
 * added, read a page at a time, deleted by date, counted and listed in the archive, and backed up
 * and restored. AutoMapper converts between the REST model HIPAALogRecord and the log's
 * HIPAALogRec in both directions. Page applies the request's filters and paging in memory after
 * enumerating every record from the source, and live and archived records go through it the same
 * way, with only the source differing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Web.Http;
using System.Web.Http.Description;
using Privevex.Noah.NoahServerRESTModel;
using Privevex.Noah.NoahServerRESTModel.Infrastructure;
using Privevex.Noah.NoahServerRESTModel.Requests;
using Privevex.Noah.NoahServerRESTModel.Responses;
using AutoMapper;
using NoahDataInterfaces;
using NoahServerCore;
using Swashbuckle.Swagger.Annotations;

namespace Privevex.Noah.NoahServerRESTApi.Controllers
{
    [RoutePrefix("api/hipaalog")]
    [NoahMobileExceptionFilter]
    [SwaggerResponse(HttpStatusCode.InternalServerError, Type = typeof(ExceptionResponce))]
    public class HIPAALogController : BaseController
    {
        /// <summary>
        /// The log's records as the REST models carry them.
        /// </summary>
        internal static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            // Both maps copy members by matching names, since neither direction configures any
            // member.
            cfg.CreateMap<HIPAALogRecord, HIPAALogRec>();
            cfg.CreateMap<HIPAALogRec, HIPAALogRecord>();
        }).CreateMapper();

        /// <summary>
        /// The HIPAA log of the server core that the server started.
        /// </summary>
        internal static HIPAALogManager HIPAALogManager
        {
            // Static so that HIPAALogExController can post records to the same log.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ServerManager.HIPAALogManager; }
        }

        /// <summary>
        /// The page of the records that the request's filter matches, and how many match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static GetHIPAALogsResponse Page(IEnumerable<HIPAALogRec> records, GetHIPAALogs request)
        {
            // A null filter value is skipped. FromDate is inclusive and ToDate exclusive, so a
            // FromDate at midnight and a ToDate one day later keep exactly that day's records.
            List<HIPAALogRec> matching = records.Where(r =>
                (request.FromDate == null || r.Time >= request.FromDate) && (request.ToDate == null || r.Time < request.ToDate) &&
                (request.PatientId == null || r.PatientId == request.PatientId) && (request.UserId == null || r.UserId == request.UserId)).ToList();
            return new GetHIPAALogsResponse
            {
                Records = mapper.Map<List<HIPAALogRecord>>(matching.Skip((request.PageNumber - 1) * request.PageSize).Take(request.PageSize)),
                TotalCount = matching.Count
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("")]
        [HttpPost]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage PostRecord(HIPAALogRecord record)
        {
            // False when the log is not recording: disabled in the settings, or no log file set.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, HIPAALogManager.AddRecord(mapper.Map<HIPAALogRec>(record))));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("get-paged")]
        [HttpPost]
        [ResponseType(typeof(GetHIPAALogsResponse))]
        public HttpResponseMessage GetRecords([FromBody]GetHIPAALogs request)
        {
            // A POST so that the filter and paging fields travel in the body.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, Page(HIPAALogManager.Log.HIPAALogGetRecords(), request)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("")]
        [HttpDelete]
        [ResponseType(typeof(int))]
        public HttpResponseMessage DeleteRecords(System.DateTime priorToDate)
        {
            // The archived records older than the date go too.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, HIPAALogManager.Log.HIPAALogDeleteRecords(priorToDate)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("archived/count")]
        [HttpGet]
        [ResponseType(typeof(int))]
        public HttpResponseMessage GetArchivedCount(System.DateTime priorToDate)
        {
            // Counts the archived records older than the given date.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, HIPAALogManager.GetArchivedCount(priorToDate)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("archived/get-paged")]
        [HttpPost]
        [ResponseType(typeof(GetHIPAALogsResponse))]
        public HttpResponseMessage GetArchivedRecords([FromBody] GetArchivedHIPAALogs request)
        {
            // The request's FileName picks the archive file, and the same filter and paging as for
            // live records apply to it.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, Page(HIPAALogManager.Log.HIPAALogGetArchivedRecords(request.FileName), request)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("archived-files")]
        [HttpGet]
        [ResponseType(typeof(string[]))]
        public HttpResponseMessage GetArchivedFiles()
        {
            // Lists the names of the archive files, which GetArchivedRecords takes as FileName.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, HIPAALogManager.Log.HIPAALogGetArchivedFiles()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("backup")]
        [HttpPost]
        [ResponseType(typeof(string))]
        public HttpResponseMessage Backup([FromBody]string path)
        {
            // The path is a folder on the server; the answer is the backup file written there.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, HIPAALogManager.Log.HIPAALogBackup(path)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("restore-from-backup")]
        [HttpPost]
        [ResponseType(typeof(string))]
        public HttpResponseMessage RestoreFromBackup([FromBody]string path)
        {
            // The path is a backup file on the server; the answer is the log file it replaced.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, HIPAALogManager.Log.HIPAALogRestoreFromBackup(path)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("capabilities")]
        [HttpGet]
        [ResponseType(typeof(short))]
        public HttpResponseMessage GetCapabilities()
        {
            // The cast sends the capabilities as their numeric value rather than as an enum name.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, (short)HIPAALogManager.GetCapabilities()));
        }
    }
}
