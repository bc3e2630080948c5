using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Web.Http;
using System.Web.Http.Description;
using Privevex.Noah.NoahServerRESTApi.Model;
using Privevex.Noah.NoahServerRESTModel;
using Privevex.Noah.NoahServerRESTModel.Infrastructure;
using Privevex.Noah.NoahServerRESTModel.Requests;
using Privevex.Noah.NoahServerRESTModel.Responses;
using log4net;
using Swashbuckle.Swagger.Annotations;
using Action = Privevex.Noah.NoahServerRESTModel.Action;
using AppSettings = Privevex.Noah.NoahServerRESTApi.Options.AppSettings;

namespace Privevex.Noah.NoahServerRESTApi.Controllers
{
    /// <summary>
    /// Every route below sits under api/actions. The filter sends exceptions to
    /// NoahMobileExceptionFilter, and the Swagger attribute documents a 500 reply carrying
    /// ExceptionResponce.
    /// </summary>
    [RoutePrefix("api/actions")]
    [NoahMobileExceptionFilter]
    [SwaggerResponse(HttpStatusCode.InternalServerError, Type = typeof(ExceptionResponce))]
    public class ActionsController : BaseController
    {
        /// <summary>
        /// NoInlining stops the JIT from folding this method into its caller, so it keeps its own
        /// frame in stack traces. The same attribute is on every action here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}")]
        [HttpPut]
        [ResponseType(typeof(string))]
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public HttpResponseMessage PutAction([FromUri] int actionId, [FromBody] PutActionRequest putActionRequest,
            Guid connectionGuid)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}/archive")]
        [HttpPost]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage ArchiveAction([FromUri] int actionId)
        {
            return null;
        }

        

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}")]
        [HttpGet]
        [ResponseType(typeof(Action))]
        public HttpResponseMessage GetAction([FromUri] int actionId)
        {
            return null;
        }

        /// <summary>
        /// The literal "modules" segment keeps this route apart from "{actionId}". Without it, a
        /// GET to api/actions/5 could match either route.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("modules/{moduleId}/count")]
        [HttpGet]
        [ResponseType(typeof(int))]
        public HttpResponseMessage GetActionsCountByModuleId([FromUri]int moduleId)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("modules/{moduleId}")]
        [HttpGet]
        [ResponseType(typeof(Action[]))]
        public HttpResponseMessage GetActionsByModuleId([FromUri] int moduleId)
        {
            return null;
        }

     

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}/archived")]
        [HttpGet]
        [ResponseType(typeof(Action[]))]
        public HttpResponseMessage GetArchivedActions([FromUri] int actionId)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}/archived/count")]
        [HttpGet]
        [ResponseType(typeof(int))]
        public HttpResponseMessage GetArchivedActionsCount([FromUri] int actionId, bool selectUnBoundActionArchive)
        {
            return null;
        }

        

        /// <summary>
        /// Unbound actions live under their own "unbound-actions" segment, so their ids never
        /// collide with the "{actionId}" routes above.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("unbound-actions/{actionId}/archived")]
        [HttpDelete]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage DelArchivedUnboundActions([FromUri] int actionId, int cookie)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("unbound-actions/{actionId}")]
        [HttpPut]
        [ResponseType(typeof(string))]
        public HttpResponseMessage PutUnboundAction(int actionId, int cookie, [FromBody] PutUnboundAction putUnboundActionRequest)
        {
            return null;
        }

        /// <summary>
        /// "ids" is a literal segment while "unbound-actions/{actionId}" has a parameter in the
        /// same place. Attribute routing tries literal segments first, so "ids" is never read as an
        /// actionId.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("unbound-actions/ids")]
        [HttpGet]
        [ResponseType(typeof(int[]))]
        public HttpResponseMessage GetUnboundActionIds(DateTime startDate, DateTime endDate)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("unbound-actions/{actionId}")]
        [HttpGet]
        [ResponseType(typeof(UnBoundAction))]
        public HttpResponseMessage GetUnboundAction(int actionId)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("unbound-actions")]
        [HttpGet]
        [ResponseType(typeof(UnBoundAction[]))]
        public HttpResponseMessage GetUnboundActions([FromUri] int[] actionIds)
        {
            return null;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("unbound-actions/{actionId}")]
        [HttpDelete]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage DelUnboundAction([FromUri] int actionId, int cookie, int dataTypeCode)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("unbound-actions/{actionId}/archive")]
        [HttpPost]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage ArchiveUnboundAction([FromUri] int actionId)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("unbound-actions/{actionId}/archived")]
        [HttpGet]
        [ResponseType(typeof(UnBoundAction[]))]
        public HttpResponseMessage GetArchivedUnboundActions(int actionId)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}/data")]
        [HttpGet]
        [ResponseType(typeof(GetActionDataResult))]
        public HttpResponseMessage GetActionData([FromUri] int actionId)
        {
            return null;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("unbound-actions/{actionId}/data")]
        [HttpGet]
        [ResponseType(typeof(GetUnBoundActionDataResult))]
        public HttpResponseMessage GetUnboundActionData([FromUri] int actionId)
        {
            return null;
        }

        /// <summary>
        /// The body is a JSON array of ints, such as [3,7]. The cookie still comes from the query
        /// string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("unbound-actions/{actionId}/references")]
        [HttpPut]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage PutUnboundActionReferences([FromUri] int actionId, int cookie, [FromBody] int[] actionReferences)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("unbound-actions/{actionId}/references")]
        [HttpGet]
        [ResponseType(typeof(List<int>))]
        public HttpResponseMessage GetUnboundActionReferences([FromUri] int actionId)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("unbound-actions/{actionId}/references")]
        [HttpDelete]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage DelUnboundActionReferences([FromUri] int actionId, int cookie)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}/references")]
        [HttpPut]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage PutActionReferences([FromUri] int actionId, int cookie, [FromBody] int[] actionReferences)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}/references")]
        [HttpGet]
        [ResponseType(typeof(List<int>))]
        public HttpResponseMessage GetActionReferences([FromUri] int actionId)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}")]
        [HttpDelete]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage DelAction([FromUri] int actionId, int cookie, int dataTypeCode, Guid connectionGuid)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}/references")]
        [HttpDelete]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage DelActionReferences([FromUri] int actionId, int cookie, Guid connectionGuid)
        {
            return null;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}/archived")]
        [HttpDelete]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage DelArchivedActions([FromUri] int actionId, int cookie)
        {
            return null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}/fast-view")]
        [HttpGet]
        [ResponseType(typeof(FastView))]
        public HttpResponseMessage GetFastView([FromUri] int actionId)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}/fast-view")]
        [HttpDelete]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage DelFastView([FromUri] int actionId)
        {
            return null;
        }

        /// <summary>
        /// Literal route with no {actionId}, so it cannot be mistaken for an action route.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("validate-xml-audiogram-format")]
        [HttpPost]
        [ResponseType(typeof(ValidateXMLFormatResponse))]
        public HttpResponseMessage ValidateXMLAudiogramFormat([FromBody] string data)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("validate-xml-format")]
        [HttpPost]
        [ResponseType(typeof(ValidateXMLFormatResponse))]
        public HttpResponseMessage ValidateXMLFormat(short dataTypeCode, short dataFmtStd, [FromBody] string data)
        {
            return null;
        }
    }
}
