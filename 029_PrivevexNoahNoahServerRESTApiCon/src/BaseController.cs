using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Web;
using AutoMapper;
using Privevex.Noah.NoahDataInterfaces;
using Privevex.Noah.NoahServerRESTApi.Infrastructure.Startup.Logging;
using Privevex.Noah.NoahServerRESTApi.Options;
using Privevex.Noah.NoahServerRESTApi.Model;
using Privevex.Noah.NoahServerRESTModel;
using Privevex.Noah.NoahServerRESTModel.Infrastructure;
using Privevex.Noah.NoahServerRESTModel.NoahUser;
using Privevex.Noah.NoahServerRESTModel.Responses;
using MenuSetObj = NASL.Template.MenuSetObj;
using NASL.Util;
using NoahL;
using NoahLib;
using AppSettings = Privevex.Noah.NoahServerRESTApi.Options.AppSettings;
using Action = Privevex.Noah.NoahServerRESTModel.Action;
using log4net;
using Swashbuckle.Swagger.Annotations;
using System.Web.Http;
using System.Web.Http.Description;
using Privevex.Noah.NoahServerRESTApi.Authentication;
using Privevex.Noah.NoahServerRESTApi.Interfaces;

namespace Privevex.Noah.NoahServerRESTApi.Controllers
{
    /// <summary>
    /// Base for every controller here. Its own routes sit under api/base and it applies the same
    /// exception filter.
    /// </summary>
    [RoutePrefix("api/base")]
    [NoahMobileExceptionFilter]
    [SwaggerResponse(HttpStatusCode.InternalServerError, Type = typeof(ExceptionResponce))]
    public class BaseController : ApiController
    {
        /// <summary>
        /// Static, so one dictionary is shared by all controller instances and all requests in the
        /// process. Dictionary has no synchronisation of its own, so callers must coordinate any
        /// concurrent writes.
        /// </summary>
        private static Dictionary<Guid, ClientData> clients = new Dictionary<Guid, ClientData>();
        /// <summary>
        /// Returns the shared instance itself, so changes made by a caller are seen by every
        /// request.
        /// </summary>
        internal static Dictionary<Guid, ClientData> Clients
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return clients; }
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("call-context")]
        [HttpGet]
        [ResponseType(typeof(string))]
        public HttpResponseMessage GetCallContext()
        {
            return null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("call-context")]
        [HttpPut]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage PutCallContext(string callContext)
        {
            return null;
        }

        /// <summary>
        /// The callContext PUT takes its value from the query string, while this route takes it
        /// from the body.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Route("put-static-call-context")]
        [HttpPut]
        [ResponseType(typeof(bool))]
        public HttpResponseMessage PutStaticCallContext([FromBody] string StaticCallContext)
        {
            return null;
        }
        
        /// <summary>
        /// internal, so Web API does not expose it as an action. request defaults to null when the
        /// caller omits it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetClientIP(HttpRequestMessage request = null)
        {
            return null;
        }
    }
}
