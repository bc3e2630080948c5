/*
 * Base for the API controllers: it supplies the server core's managers, the TryHandle wrapper that
 * every endpoint runs through, client address lookup, and a small store of call contexts.
 * ServerManager and NoahDataManager throw InvalidOperationException instead of returning null, so
 * an endpoint called before the core is ready, or on a server without a data manager, fails
 * through TryHandle into the exception filter as a 400. The call contexts live in static fields
 * shared by all requests and all derived controllers: one string per client address, plus one
 * shared fallback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Web;
using AutoMapper;
using Privevex.Noah.NoahServerRESTApi.Options;
using Privevex.Noah.NoahServerRESTApi.Model;
using Privevex.Noah.NoahServerRESTModel;
using Privevex.Noah.NoahServerRESTModel.Infrastructure;
using Privevex.Noah.NoahServerRESTModel.Responses;
using AppSettings = Privevex.Noah.NoahServerRESTApi.Options.AppSettings;
using Action = Privevex.Noah.NoahServerRESTModel.Action;
using log4net;
using Swashbuckle.Swagger.Annotations;
using System.Web.Http;
using System.Web.Http.Description;

namespace Privevex.Noah.NoahServerRESTApi.Controllers
{
    [RoutePrefix("api/base")]
    [NoahMobileExceptionFilter]
    [SwaggerResponse(HttpStatusCode.InternalServerError, Type = typeof(ExceptionResponce))]
    public class BaseController : ApiController
    {
        private static Dictionary<Guid, ClientData> clients = new Dictionary<Guid, ClientData>();
        /// <summary>
        /// Keyed by the address from GetClientIP; every read and write locks the dictionary itself,
        /// since requests run concurrently.
        /// </summary>
        private static Dictionary<string, string> callContexts = new Dictionary<string, string>();
        /// <summary>
        /// Fallback for addresses with no entry of their own; null until PutStaticCallContext first
        /// runs.
        /// </summary>
        private static string staticCallContext;
        private static readonly ILog log = LogManager.GetLogger(typeof(BaseController));
        internal static Dictionary<Guid, ClientData> Clients
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return clients; }
        }

        /// <summary>
        /// The managers of the server core that the server started.
        /// </summary>
        protected static NoahServerCore.ServerManagerIF ServerManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                NoahServerCore.ServerCore core = NoahServerCore.ServerCore.Current;
                if (core == null)
                    throw new InvalidOperationException("The server core is not initialized.");
                return core.ServerManager;
            }
        }

        /// <summary>
        /// The server's data manager; a server whose settings name no cloud database has none.
        /// </summary>
        protected static NoahServerLib.INoahDataManager NoahDataManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                NoahServerLib.INoahDataManager dataManager = ServerManager.NoahDataManager;
                if (dataManager == null)
                    throw new InvalidOperationException("The server has no data manager.");
                return dataManager;
            }
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("call-context")]
        [HttpGet]
        [ResponseType(typeof(string))]
        public HttpResponseMessage GetCallContext()
        {
            return TryHandle(() =>
            {
                string callContext;
                lock (callContexts)
                {
                    // A client that never put a context of its own gets the shared one; after
                    // client A puts a value, only A sees it, and other clients still get the
                    // shared one.
                    if (!callContexts.TryGetValue(GetClientIP(), out callContext))
                        callContext = staticCallContext;
                }
                return Request.CreateResponse(HttpStatusCode.OK, callContext);
            });
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("call-context")]
        [HttpPut]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage PutCallContext(string callContext)
        {
            return TryHandle(() =>
            {
                lock (callContexts)
                    callContexts[GetClientIP()] = callContext;
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("put-static-call-context")]
        [HttpPut]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage PutStaticCallContext([FromBody] string StaticCallContext)
        {
            return TryHandle(() =>
            {
                // One value for every client; each put replaces the previous one.
                staticCallContext = StaticCallContext;
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }

        /// <summary>
        /// Runs the action and logs what it throws; the exception filter then answers with the
        /// error model.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected HttpResponseMessage TryHandle(Func<HttpResponseMessage> action)
        {
            try
            {
                // Catches exceptions raised while the response is built, including those that
                // GetAwaiter().GetResult() rethrows from tasks.
                return action();
            }
            catch (Exception ex)
            {
                log.Error(string.Format("{0} {1} failed", Request.Method, Request.RequestUri), ex);
                // A bare throw keeps the original stack trace, which the filter then copies into
                // the error body.
                throw;
            }
        }

        /// <summary>
        /// Accepts the data processing agreement (empty guids revoke it); true when it failed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool AcceptAgreementAction(Guid agreementId, Guid authorId)
        {
            // Stored by the server data manager of the server core.
            NoahServerLib.IServerDataManager serverDataManager = ServerManager.ServerDataManager;
            // Only the pair of two empty guids revokes; any other pair, even one with a single
            // empty guid, is sent as an acceptance.
            bool succeeded = agreementId == Guid.Empty && authorId == Guid.Empty
                ? serverDataManager.RevokeAgreement()
                : serverDataManager.AcceptAgreement(new NoahServerLib.AcceptDataProcessingAgreement { AgreementId = agreementId, AuthorId = authorId });
            // The result is inverted, so a call that succeeded returns false.
            return !succeeded;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetClientIP(HttpRequestMessage request = null)
        {
            request = request ?? Request;
            object context;
            // Under System.Web hosting the request carries its HttpContext under this key.
            if (request.Properties.TryGetValue("MS_HttpContext", out context))
                return ((HttpContextBase)context).Request.UserHostAddress;
            // Under OWIN hosting the environment dictionary holds the remote address instead.
            if (request.Properties.TryGetValue("MS_OwinEnvironment", out context))
                return ((IDictionary<string, object>)context)["server.RemoteIpAddress"] as string;
            // With neither host property present there is no address to report.
            return null;
        }
    }
}
