/*
 * Serves actions and unbound actions over HTTP. Each endpoint takes its values from the route,
 * query string or body, calls the inherited NoahDataManager and waits for it, maps data objects to
 * REST models with ModelMapper where needed, and answers 200 with the result. Every body runs
 * inside TryHandle, so a failure is logged and rethrown for NoahMobileExceptionFilter to turn into
 * a 400 carrying the error model. Asynchronous calls are waited on with GetAwaiter().GetResult(),
 * which rethrows the task's own exception rather than an AggregateException, so the filter sees
 * the real exception type. Writes with nothing to return answer true, and the two creating puts
 * answer the stored id as text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Web.Http;
using System.Web.Http.Description;
using Privevex.Noah.NoahServerRESTApi.Infrastructure;
using Privevex.Noah.NoahServerRESTApi.Mappers;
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
    /// Every route below starts with api/actions; exceptions from any endpoint go through
    /// NoahMobileExceptionFilter, and the Swagger attribute documents ExceptionResponce as the
    /// error body.
    /// </summary>
    [RoutePrefix("api/actions")]
    [NoahMobileExceptionFilter]
    [SwaggerResponse(HttpStatusCode.InternalServerError, Type = typeof(ExceptionResponce))]
    public class ActionsController : BaseController
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}")]
        [HttpPut]
        [ResponseType(typeof(string))]
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public HttpResponseMessage PutAction([FromUri] int actionId, [FromBody] PutActionRequest putActionRequest,
            Guid connectionGuid)
        {
            // The action of the route, stored with its data; the answer is its id (a new one when
            // actionId is 0).
            return TryHandle(() =>
            {
                // A body without an Action still yields an empty mapped object, so the data
                // manager never gets null here; the route's id then overrides any id the body
                // carried.
                NoahDataObjects.Action action = ModelMapper.Map<Action, NoahDataObjects.Action>(putActionRequest.Action ?? new Action());
                action.ActionID = actionId;
                // A missing fast view stays null instead of being mapped, and it is passed on
                // together with the ModifyFastView flag.
                NoahDataObjects.FastView fastView = putActionRequest.FastView == null ? null : ModelMapper.Map<FastView, NoahDataObjects.FastView>(putActionRequest.FastView);
                // The action goes by ref, so the id read below is whatever the data manager leaves
                // in the object, not necessarily the route value.
                NoahDataManager.PutAction(ref action, putActionRequest.PublicData, putActionRequest.PrivateData, putActionRequest.ModifyFastView,
                    fastView, putActionRequest.ModifyActionRefs, putActionRequest.ActionReferences);
                // The id is sent as a string, matching the declared string ResponseType; an id of
                // 42 answers "42".
                return Request.CreateResponse(HttpStatusCode.OK, action.ActionID.ToString());
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}/archive")]
        [HttpPost]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage ArchiveAction([FromUri] int actionId)
        {
            // A copy of the action as it is now joins its archived actions.
            return TryHandle(() =>
            {
                // Waiting here means the answer true is sent only after the archive call has
                // finished, and any failure reaches TryHandle instead of staying inside the task.
                NoahDataManager.ArchiveActionAsync(actionId).GetAwaiter().GetResult();
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }

        

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}")]
        [HttpGet]
        [ResponseType(typeof(Action))]
        public HttpResponseMessage GetAction([FromUri] int actionId)
        {
            // The data object is mapped to the REST Action before serialization, so clients see
            // only REST model types.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK,
                ModelMapper.Map<NoahDataObjects.Action, Action>(NoahDataManager.GetActionAsync(actionId).GetAwaiter().GetResult())));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("modules/{moduleId}/count")]
        [HttpGet]
        [ResponseType(typeof(int))]
        public HttpResponseMessage GetActionsCountByModuleId([FromUri]int moduleId)
        {
            // The count is the Length of the full collection, so this call fetches the same data
            // as GetActionsByModuleId and returns only its size.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK,
                NoahDataManager.GetActionCollectionAsync(moduleId).GetAwaiter().GetResult().Length));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("modules/{moduleId}")]
        [HttpGet]
        [ResponseType(typeof(Action[]))]
        public HttpResponseMessage GetActionsByModuleId([FromUri] int moduleId)
        {
            // The whole array is mapped in one call, keeping the order that the data manager
            // returned.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK,
                ModelMapper.Map<NoahDataObjects.Action[], Action[]>(NoahDataManager.GetActionCollectionAsync(moduleId).GetAwaiter().GetResult())));
        }

     

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}/archived")]
        [HttpGet]
        [ResponseType(typeof(Action[]))]
        public HttpResponseMessage GetArchivedActions([FromUri] int actionId)
        {
            // Returns the archived copies of one action, mapped the same way as
            // GetActionsByModuleId.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK,
                ModelMapper.Map<NoahDataObjects.Action[], Action[]>(NoahDataManager.GetArchivedActionsAsync(actionId).GetAwaiter().GetResult())));
        }

        /// <summary>
        /// Both branches count by fetching the whole archive list and taking its Length; for action
        /// 7, true counts GetArchivedUnBoundActionsAsync(7) and false counts
        /// GetArchivedActionsAsync(7).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}/archived/count")]
        [HttpGet]
        [ResponseType(typeof(int))]
        public HttpResponseMessage GetArchivedActionsCount([FromUri] int actionId, bool selectUnBoundActionArchive)
        {
            // selectUnBoundActionArchive: actionId names an unbound action.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, selectUnBoundActionArchive
                ? NoahDataManager.GetArchivedUnBoundActionsAsync(actionId).GetAwaiter().GetResult().Length
                : NoahDataManager.GetArchivedActionsAsync(actionId).GetAwaiter().GetResult().Length));
        }

        

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("unbound-actions/{actionId}/archived")]
        [HttpDelete]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage DelArchivedUnboundActions([FromUri] int actionId, int cookie)
        {
            return TryHandle(() =>
            {
                // Waits for the deletion to finish, then answers true; a failure surfaces as a 400
                // from the filter.
                NoahDataManager.DeleteArchivedUnBoundActionsAsync(actionId).GetAwaiter().GetResult();
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("unbound-actions/{actionId}")]
        [HttpPut]
        [ResponseType(typeof(string))]
        public HttpResponseMessage PutUnboundAction(int actionId, int cookie, [FromBody] PutUnboundAction putUnboundActionRequest)
        {
            // The data of the unbound action of the route; the answer is its id (a new one when
            // actionId is 0).
            return TryHandle(() =>
            {
                // Only the id is set on the new object; the body's two byte arrays go in as
                // separate arguments, and the ref lets the id read below come back from the data
                // manager.
                var action = new NoahDataObjects.UnBoundAction { ActionID = actionId };
                NoahDataManager.PutUnBoundAction(ref action, putUnboundActionRequest.PublicData, putUnboundActionRequest.PrivateData);
                return Request.CreateResponse(HttpStatusCode.OK, action.ActionID.ToString());
            });
        }

        /// <summary>
        /// Attribute routing ranks the literal segment ids above the {actionId} parameter, so GET
        /// unbound-actions/ids reaches this method and not GetUnboundAction; the two dates come
        /// from the query string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("unbound-actions/ids")]
        [HttpGet]
        [ResponseType(typeof(int[]))]
        public HttpResponseMessage GetUnboundActionIds(DateTime startDate, DateTime endDate)
        {
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK,
                NoahDataManager.GetUnBoundActionIDsAsync(startDate, endDate).GetAwaiter().GetResult()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("unbound-actions/{actionId}")]
        [HttpGet]
        [ResponseType(typeof(UnBoundAction))]
        public HttpResponseMessage GetUnboundAction(int actionId)
        {
            // The single unbound action is mapped to its REST model the same way GetAction maps
            // actions.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK,
                ModelMapper.Map<NoahDataObjects.UnBoundAction, UnBoundAction>(NoahDataManager.GetUnBoundActionAsync(actionId).GetAwaiter().GetResult())));
        }

        /// <summary>
        /// The literal route unbound-actions has no parameter segment, so it does not clash with
        /// unbound-actions/{actionId}; actionIds binds from repeated query keys, e.g.
        /// ?actionIds=1&amp;actionIds=2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("unbound-actions")]
        [HttpGet]
        [ResponseType(typeof(UnBoundAction[]))]
        public HttpResponseMessage GetUnboundActions([FromUri] int[] actionIds)
        {
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK,
                ModelMapper.Map<NoahDataObjects.UnBoundAction[], UnBoundAction[]>(NoahDataManager.GetUnBoundActionsAsync(actionIds).GetAwaiter().GetResult())));
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("unbound-actions/{actionId}")]
        [HttpDelete]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage DelUnboundAction([FromUri] int actionId, int cookie, int dataTypeCode)
        {
            return TryHandle(() =>
            {
                // Waits for the unbound action's deletion before answering true.
                NoahDataManager.DeleteUnBoundActionAsync(actionId).GetAwaiter().GetResult();
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("unbound-actions/{actionId}/archive")]
        [HttpPost]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage ArchiveUnboundAction([FromUri] int actionId)
        {
            return TryHandle(() =>
            {
                // Does for an unbound action what ArchiveAction does for an action.
                NoahDataManager.ArchiveUnBoundActionAsync(actionId).GetAwaiter().GetResult();
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("unbound-actions/{actionId}/archived")]
        [HttpGet]
        [ResponseType(typeof(UnBoundAction[]))]
        public HttpResponseMessage GetArchivedUnboundActions(int actionId)
        {
            // Shares its route with DelArchivedUnboundActions; the HTTP verb alone picks between
            // reading and deleting the archive.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK,
                ModelMapper.Map<NoahDataObjects.UnBoundAction[], UnBoundAction[]>(NoahDataManager.GetArchivedUnBoundActionsAsync(actionId).GetAwaiter().GetResult())));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}/data")]
        [HttpGet]
        [ResponseType(typeof(GetActionDataResult))]
        public HttpResponseMessage GetActionData([FromUri] int actionId)
        {
            return TryHandle(() =>
            {
                // GetActionData is synchronous and hands both arrays back through out parameters;
                // in the JSON answer each byte array is written as a base64 string.
                byte[] publicData, privateData;
                NoahDataManager.GetActionData(actionId, out publicData, out privateData);
                return Request.CreateResponse(HttpStatusCode.OK, new GetActionDataResult { PublicData = publicData, PrivateData = privateData });
            });
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("unbound-actions/{actionId}/data")]
        [HttpGet]
        [ResponseType(typeof(GetUnBoundActionDataResult))]
        public HttpResponseMessage GetUnboundActionData([FromUri] int actionId)
        {
            return TryHandle(() =>
            {
                byte[] publicData, privateData;
                // Same shape as GetActionData, read from the unbound action.
                NoahDataManager.GetUnBoundActionData(actionId, out publicData, out privateData);
                return Request.CreateResponse(HttpStatusCode.OK, new GetUnBoundActionDataResult { PublicData = publicData, PrivateData = privateData });
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("unbound-actions/{actionId}/references")]
        [HttpPut]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage PutUnboundActionReferences([FromUri] int actionId, int cookie, [FromBody] int[] actionReferences)
        {
            return TryHandle(() =>
            {
                // The body is a JSON array of ids, e.g. [3, 8], passed on unchanged with the
                // action's id.
                NoahDataManager.PutUnBoundActionReferencesAsync(actionId, actionReferences).GetAwaiter().GetResult();
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("unbound-actions/{actionId}/references")]
        [HttpGet]
        [ResponseType(typeof(List<int>))]
        public HttpResponseMessage GetUnboundActionReferences([FromUri] int actionId)
        {
            // The reference ids are sent as a JSON array of numbers.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK,
                NoahDataManager.GetUnBoundActionReferencesAsync(actionId).GetAwaiter().GetResult()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("unbound-actions/{actionId}/references")]
        [HttpDelete]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage DelUnboundActionReferences([FromUri] int actionId, int cookie)
        {
            return TryHandle(() =>
            {
                // Waits for the unbound action's references to be deleted before answering true.
                NoahDataManager.DeleteUnBoundActionReferencesAsync(actionId).GetAwaiter().GetResult();
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}/references")]
        [HttpPut]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage PutActionReferences([FromUri] int actionId, int cookie, [FromBody] int[] actionReferences)
        {
            return TryHandle(() =>
            {
                // The body is a JSON array of ids; DelActionReferences calls the same method with
                // an empty array.
                NoahDataManager.PutActionReferencesAsync(actionId, actionReferences).GetAwaiter().GetResult();
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}/references")]
        [HttpGet]
        [ResponseType(typeof(List<int>))]
        public HttpResponseMessage GetActionReferences([FromUri] int actionId)
        {
            // Returns the reference ids that the data manager holds for the action.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK,
                NoahDataManager.GetActionReferencesAsync(actionId).GetAwaiter().GetResult()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}")]
        [HttpDelete]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage DelAction([FromUri] int actionId, int cookie, int dataTypeCode, Guid connectionGuid)
        {
            return TryHandle(() =>
            {
                // Waits for the action's deletion to finish before answering true.
                NoahDataManager.DeleteActionAsync(actionId).GetAwaiter().GetResult();
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}/references")]
        [HttpDelete]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage DelActionReferences([FromUri] int actionId, int cookie, Guid connectionGuid)
        {
            // The data manager removes references by putting none.
            return TryHandle(() =>
            {
                NoahDataManager.PutActionReferencesAsync(actionId, new int[0]).GetAwaiter().GetResult();
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}/archived")]
        [HttpDelete]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage DelArchivedActions([FromUri] int actionId, int cookie)
        {
            return TryHandle(() =>
            {
                // Waits for the action's archived copies to be deleted before answering true.
                NoahDataManager.DeleteArchivedActionsAsync(actionId).GetAwaiter().GetResult();
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}/fast-view")]
        [HttpGet]
        [ResponseType(typeof(FastView))]
        public HttpResponseMessage GetFastView([FromUri] int actionId)
        {
            return TryHandle(() =>
            {
                NoahDataObjects.FastView fastView;
                // GetFastView is synchronous and returns its result through an out parameter,
                // which is then mapped to the REST FastView.
                NoahDataManager.GetFastView(actionId, out fastView);
                return Request.CreateResponse(HttpStatusCode.OK, ModelMapper.Map<NoahDataObjects.FastView, FastView>(fastView));
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("{actionId}/fast-view")]
        [HttpDelete]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage DelFastView([FromUri] int actionId)
        {
            return TryHandle(() =>
            {
                // Waits for the fast view's deletion before answering true.
                NoahDataManager.DeleteFastViewAsync(actionId).GetAwaiter().GetResult();
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("validate-xml-audiogram-format")]
        [HttpPost]
        [ResponseType(typeof(ValidateXMLFormatResponse))]
        public HttpResponseMessage ValidateXMLAudiogramFormat([FromBody] string data)
        {
            // A new validator is made per request; its verdict travels in the response body with
            // status 200, and only an exception from the validator becomes a 400. A simple string
            // [FromBody] must arrive as a JSON string literal.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, new XmlFormatValidator().ValidateAudiogram(data)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("validate-xml-format")]
        [HttpPost]
        [ResponseType(typeof(ValidateXMLFormatResponse))]
        public HttpResponseMessage ValidateXMLFormat(short dataTypeCode, short dataFmtStd, [FromBody] string data)
        {
            // dataTypeCode and dataFmtStd come from the query string and pick the format that the
            // body's XML is checked against.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, new XmlFormatValidator().Validate(dataTypeCode, dataFmtStd, data)));
        }
    }
}
