using AutoMapper;
using Privevex.Noah.NoahServerRESTApi.Infrastructure;
using Privevex.Noah.NoahServerRESTModel;
using Privevex.Noah.NoahServerRESTModel.Infrastructure;
using Privevex.Noah.NoahServerRESTModel.Requests;
using Privevex.Noah.NoahServerRESTModel.Responses;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;
using System.Web.UI.WebControls;
using Patient = Privevex.Noah.NoahServerRESTModel.Patient;
using _Session = Privevex.Noah.NoahServerRESTModel.Session;

namespace Privevex.Noah.NoahServerRESTApi.Controllers
{
    /// <summary>
    /// Every action below inherits the InternalServerError Swagger response and the
    /// NoahMobileExceptionFilter from this class. Adding an action here gives it both without
    /// further attributes.
    /// </summary>
    [RoutePrefix("api/patients")]
    [SwaggerResponse(HttpStatusCode.InternalServerError, type: typeof(ExceptionResponce))]
    [NoahMobileExceptionFilter]
    public class PatientsController : BaseController
    {
        /// <summary>
        /// Get patient by id
        /// </summary>
        [Route("{patientId:int}")]
        [ResponseType(typeof(Privevex.Noah.NoahServerRESTModel.Patient))]
        [SwaggerResponse(HttpStatusCode.BadRequest,
            type: typeof(ResourceErrorResponse<ModelValidationError>))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetPatient([FromUri] int patientId)
        {
            // The int constraint keeps non-numeric ids from matching this route, so "byguid/..."
            // and "setups/..." are never read as a patient id. The NoInlining attribute, repeated
            // on every action, keeps each action as its own stack frame.
            return null;
        }
        
        /// <summary>
        /// Get patient by guid
        /// </summary>
        [Route("byguid/{patientGuid:Guid}")]
        [ResponseType(typeof(Privevex.Noah.NoahServerRESTModel.Patient))]
        [SwaggerResponse(HttpStatusCode.BadRequest,
            type: typeof(ResourceErrorResponse<ModelValidationError>))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetPatientByGuid([FromUri] Guid patientGuid)
        {
            // The Guid constraint means a malformed guid fails route matching instead of reaching
            // the action.
            return null;
        }

        /// <summary>
        /// GET and POST share the empty route and are told apart only by verb. The identification
        /// and manufacturerId parameters come from the query string. Because neither has a default
        /// value, Web API action selection requires both to be present.
        /// </summary>
        [Route("")]
        [ResponseType(typeof(int[]))]
        [SwaggerResponse(HttpStatusCode.BadRequest,
            type: typeof(ResourceErrorResponse<ModelValidationError>))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetPatientsByIdentification(string identification, int manufacturerId)
        {
            return null;
        }

        /// <summary>
        /// This route has no int constraint, unlike GET by id. A non-numeric patientId therefore
        /// still matches and then fails model binding. connectionGuid is a required query value.
        /// </summary>
        [Route("{patientId}/select")]
        [ResponseType(typeof(bool))]
        [SwaggerResponse(HttpStatusCode.BadRequest,
            type: typeof(ResourceErrorResponse<ModelValidationError>))]
        [HttpPut]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PutSelectPatient([FromUri] int patientId, Guid connectionGuid)
        {
            return null;
        }

        /// <summary>
        /// The body is the only input. ResponseType is declared because a raw HttpResponseMessage
        /// tells Swagger nothing about the payload.
        /// </summary>
        [Route("")]
        [ResponseType(typeof(Privevex.Noah.NoahServerRESTModel.Patient))]
        [SwaggerResponse(HttpStatusCode.BadRequest,
            type: typeof(ResourceErrorResponse<ModelValidationError>))]
        [HttpPost]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PostPatient([FromBody] Privevex.Noah.NoahServerRESTModel.Patient patient)
        {
            return null;
        }

        /// <summary>
        /// PUT and DELETE share this route and differ only by verb and by the body type they bind.
        /// </summary>
        [Route("{patientId}/identification")]
        [ResponseType(typeof(bool))]
        [HttpPut]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PutPatientIdentification([FromUri] int patientId, [FromBody] UpdatePatientIdentification patientIdentification)
        {
            return null;
        }
        
        /// <summary>
        /// The identification to remove is read from the request body, so callers must send a body
        /// with DELETE.
        /// </summary>
        [Route("{patientId}/identification")]
        [ResponseType(typeof(bool))]
        [HttpDelete]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage DeletePatientIdentification([FromUri] int patientId, [FromBody] DeletePatientIdentification patientIdentification)
        {
            return null;
        }

        /// <summary>
        /// The session arrives as a raw string body and is not parsed by binding. connectionGuid is
        /// a required query value.
        /// </summary>
        [Route("{patientId}/sessions")]
        [ResponseType(typeof(string))]
        [HttpPost]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PostSession([FromUri] int patientId, [FromBody] string session, Guid connectionGuid)
        {
            return null;
        }

        /// <summary>
        /// POST and GET share the "sessions" route. The GET returns a list of sessions, while the
        /// POST returns a string.
        /// </summary>
        [Route("{patientId}/sessions")]
        [ResponseType(typeof(List<_Session>))]
        [SwaggerResponse(HttpStatusCode.BadRequest,
            type: typeof(ResourceErrorResponse<ModelValidationError>))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetPatientSessions([FromUri] int patientId)
        {
            return null;
        }

        /// <summary>
        /// The singular "setup" route serves GET and PUT for one module. The plural "setups" route
        /// serves DELETE and GET. Keep the two forms apart when adding routes.
        /// </summary>
        [Route("{patientId}/setup")]
        [ResponseType(typeof(string))]
        [SwaggerResponse(HttpStatusCode.BadRequest,
           type: typeof(ResourceErrorResponse<ModelValidationError>))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetPatientSetup([FromUri] int patientId, int moduleId)
        {
            return null;
        }

        /// <summary>
        /// "setups" is a literal first segment, so it never collides with "{patientId}/setups",
        /// which needs two segments.
        /// </summary>
        [Route("setups/{moduleId}")]
        [ResponseType(typeof(Privevex.Noah.NoahServerRESTModel.PatientSetup[]))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetPatientSetupsByModuleId([FromUri] int moduleId)
        {
            return null;
        }

        /// <summary>
        /// moduleId comes from the query string, while the setup data comes from the body.
        /// </summary>
        [Route("{patientId}/setup")]
        [ResponseType(typeof(bool))]
        [SwaggerResponse(HttpStatusCode.BadRequest,
           type: typeof(ResourceErrorResponse<ModelValidationError>))]
        [HttpPut]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PutPatientSetup([FromUri] int patientId, int moduleId, [FromBody] UpdatePatientSetup setupRequest) {
            return null;
        }

        /// <summary>
        /// DELETE uses the plural route even though it takes a single moduleId.
        /// </summary>
        [Route("{patientId}/setups")]
        [ResponseType(typeof(bool))]
        [SwaggerResponse(HttpStatusCode.BadRequest,
            type: typeof(ResourceErrorResponse<ModelValidationError>))]
        [HttpDelete]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage DeletePatientSetup([FromUri] int patientId, int moduleId)
        {
            return null;
        }

        /// <summary>
        /// This route takes both patientId and moduleId, whereas "setups/{moduleId}" takes the
        /// module alone.
        /// </summary>
        [Route("{patientId}/setups")]
        [ResponseType(typeof(Privevex.Noah.NoahServerRESTModel.PatientSetup[]))]
        [SwaggerResponse(HttpStatusCode.BadRequest,
            type: typeof(ResourceErrorResponse<ModelValidationError>))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetPatientSetups([FromUri] int patientId, int moduleId)
        {
            return null;
        }

        /// <summary>
        /// This returns PutLockPatientResponse, not bool, and so does unlock-lock. Clients of both
        /// must read the same shape.
        /// </summary>
        [Route("{patientId}/lock")]
        [ResponseType(typeof(PutLockPatientResponse))]
        [HttpPut]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PutLock([FromUri]int patientId, int userId, Guid connectionGuid)
        {
            return null;
        }

        /// <summary>
        /// The lock is identified by connectionGuid. userId is not taken here, unlike lock.
        /// </summary>
        [Route("{patientId}/unlock")]
        [ResponseType(typeof(bool))]
        [HttpPut]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PutUnlock([FromUri] int patientId, Guid connectionGuid)
        {
            return null;
        }

        /// <summary>
        /// oldConnectionGuid names the connection whose lock is released. connectionGuid and userId
        /// name the new holder. Callers must send both guids.
        /// </summary>
        [Route("{patientId}/unlock-lock")]
        [ResponseType(typeof(PutLockPatientResponse))]
        [HttpPut]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PutUnlockLock([FromUri]int patientId, Guid oldConnectionGuid, int userId, Guid connectionGuid)
        {
            return null;
        }

        /// <summary>
        /// This route takes no parameters. The literal segment cannot clash with "{patientId}/..."
        /// routes, which have two segments.
        /// </summary>
        [Route("unlock-all")]
        [ResponseType(typeof(bool))]
        [HttpPut]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage UnlockAll()
        {
            return null;
        }

        /// <summary>
        /// cookie is a required query value on this POST.
        /// </summary>
        [Route("{patientId}/signal-updated")]
        [ResponseType(typeof(bool))]
        [HttpPost]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PostPatientUpdatedEvent([FromUri] int patientId, int cookie)
        {
            return null;
        }
    }
}
