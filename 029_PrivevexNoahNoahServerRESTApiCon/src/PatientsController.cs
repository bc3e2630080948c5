/*
 * Exposes patient records, identifications, sessions, per-module setup data and patient locks over
 * REST under api/patients. Each action passes its work as a lambda to TryHandle and waits on the
 * data manager's async calls with GetAwaiter().GetResult(). Data goes between the server's
 * NoahDataObjects types and the REST model through ModelMapper. Lock and select actions go to the
 * server core's patient-lock and connection managers, which are reached by casting ServerManager's
 * interfaces. A session is refused while another connection holds the patient's lock. Several
 * actions answer a missing patient or body with a 400 built by InvalidModel.
 */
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
using Newtonsoft.Json;
using Privevex.Noah.NoahServerRESTApi.Mappers;
using Privevex.Noah.NoahServerRESTModel.Exceptions;
using Patient = Privevex.Noah.NoahServerRESTModel.Patient;
using _Session = Privevex.Noah.NoahServerRESTModel.Session;

namespace Privevex.Noah.NoahServerRESTApi.Controllers
{
    /// <summary>
    /// The prefix joins each action's Route, so "{patientId}/lock" answers at
    /// api/patients/{patientId}/lock.
    /// </summary>
    [RoutePrefix("api/patients")]
    [SwaggerResponse(HttpStatusCode.InternalServerError, type: typeof(ExceptionResponce))]
    [NoahMobileExceptionFilter]
    public class PatientsController : BaseController
    {
        /// <summary>
        /// The server core's own lock and connection managers: the patient locks and the select
        /// are theirs, not their remoting interfaces'.
        /// </summary>
        private static NoahServerCore.LockPatientManager PatientLocks
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (NoahServerCore.LockPatientManager)ServerManager.LockPatientManager; }
        }

        private static NoahServerCore.ConnectionManager Connections
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (NoahServerCore.ConnectionManager)ServerManager.ConnectionManager; }
        }

        /// <summary>
        /// The 400 reply of a request whose model failed its checks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private HttpResponseMessage InvalidModel(object model, string message)
        {
            // The rejected value goes into the error, so the client sees which input failed. This
            // is often just the id, or a null body.
            return Request.CreateResponse(HttpStatusCode.BadRequest, new ResourceErrorResponse<ModelValidationError> { Error = new ModelValidationError(model, message) });
        }

        /// <summary>
        /// The patient as the REST model carries it, or the 400 reply when no patient has the id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private HttpResponseMessage PatientResponse(NoahDataObjects.Patient patient, object id)
        {
            // A null from either lookup, by id or by guid, means no patient. The id is used only
            // in the error body.
            if (patient == null)
                return InvalidModel(id, "No patient has this id.");
            // Only the found case reaches the mapper, so it is never handed a null patient.
            return Request.CreateResponse(HttpStatusCode.OK, ModelMapper.Map<NoahDataObjects.Patient, Patient>(patient));
        }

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
            // GetAwaiter().GetResult() blocks this request's thread until the lookup finishes. It
            // rethrows the task's own exception rather than an AggregateException. The :int route
            // constraint keeps non-numeric ids away from this action.
            return TryHandle(() => PatientResponse(NoahDataManager.GetPatientAsync(patientId).GetAwaiter().GetResult(), patientId));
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
            // Works like GetPatient but looks the patient up by guid. Because of the :Guid route
            // constraint, a malformed guid does not match this route.
            return TryHandle(() => PatientResponse(NoahDataManager.GetPatientAsync(patientGuid).GetAwaiter().GetResult(), patientGuid));
        }

        [Route("")]
        [ResponseType(typeof(int[]))]
        [SwaggerResponse(HttpStatusCode.BadRequest,
            type: typeof(ResourceErrorResponse<ModelValidationError>))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetPatientsByIdentification(string identification, int manufacturerId)
        {
            // Both values come from the query string, as in
            // api/patients?identification=..&manufacturerId=... The data manager's result is
            // returned as is, with no mapping and no 400 when nothing matches.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK,
                NoahDataManager.GetPatientFromIdentificationAsync(identification, manufacturerId).GetAwaiter().GetResult()));
        }

        [Route("{patientId}/select")]
        [ResponseType(typeof(bool))]
        [SwaggerResponse(HttpStatusCode.BadRequest,
            type: typeof(ResourceErrorResponse<ModelValidationError>))]
        [HttpPut]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PutSelectPatient([FromUri] int patientId, Guid connectionGuid)
        {
            // The client connected under connectionGuid selects the patient: false when the
            // connection is unknown or takes no events.
            return TryHandle(() =>
            {
                // The lookup runs first, so an unknown id gets a 400 before the connection manager
                // is touched. Only the existence check matters; the patient itself is not used.
                if (NoahDataManager.GetPatientAsync(patientId).GetAwaiter().GetResult() == null)
                    return InvalidModel(patientId, "No patient has this id.");
                // connectionGuid comes from the query string. SelectPatient's bool becomes the
                // response body.
                return Request.CreateResponse(HttpStatusCode.OK, Connections.SelectPatient(connectionGuid, patientId));
            });
        }

        [Route("")]
        [ResponseType(typeof(Privevex.Noah.NoahServerRESTModel.Patient))]
        [SwaggerResponse(HttpStatusCode.BadRequest,
            type: typeof(ResourceErrorResponse<ModelValidationError>))]
        [HttpPost]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PostPatient([FromBody] Privevex.Noah.NoahServerRESTModel.Patient patient)
        {
            return TryHandle(() =>
            {
                // A missing or unreadable body binds to null, and the 400 then carries a null
                // model.
                if (patient == null)
                    return InvalidModel(patient, "The body holds no patient.");
                // The REST model is mapped to a data object and stored. The object that
                // PutPatientAsync returns is what gets mapped back, not the request's copy, so
                // values set during storing reach the client.
                NoahDataObjects.Patient stored = NoahDataManager.PutPatientAsync(ModelMapper.Map<Patient, NoahDataObjects.Patient>(patient)).GetAwaiter().GetResult();
                return Request.CreateResponse(HttpStatusCode.OK, ModelMapper.Map<NoahDataObjects.Patient, Patient>(stored));
            });
        }

        [Route("{patientId}/identification")]
        [ResponseType(typeof(bool))]
        [HttpPut]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PutPatientIdentification([FromUri] int patientId, [FromBody] UpdatePatientIdentification patientIdentification)
        {
            return TryHandle(() =>
            {
                // A missing body is thrown as an exception rather than returned through
                // InvalidModel. Its reply therefore depends on how TryHandle and the exception
                // filter treat ArgumentNullException.
                if (patientIdentification == null)
                    throw new ArgumentNullException("patientIdentification");
                // ManufacturerID and Identification come from the body and the patient id from the
                // route. The reply is true once the call returns without throwing.
                NoahDataManager.PutPatientIdentificationAsync(patientId, patientIdentification.ManufacturerID, patientIdentification.Identification).GetAwaiter().GetResult();
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }
        
        [Route("{patientId}/identification")]
        [ResponseType(typeof(bool))]
        [HttpDelete]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage DeletePatientIdentification([FromUri] int patientId, [FromBody] DeletePatientIdentification patientIdentification)
        {
            return TryHandle(() =>
            {
                // This DELETE carries a body, and the manufacturer and identification to remove
                // are read from it. A missing body throws, the same as in
                // PutPatientIdentification.
                if (patientIdentification == null)
                    throw new ArgumentNullException("patientIdentification");
                NoahDataManager.DeletePatientIdentificationAsync(patientId, patientIdentification.ManufacturerID, patientIdentification.Identification).GetAwaiter().GetResult();
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }

        [Route("{patientId}/sessions")]
        [ResponseType(typeof(string))]
        [HttpPost]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PostSession([FromUri] int patientId, [FromBody] string session, Guid connectionGuid)
        {
            // The string is a session as JSON; the stored session (its id and guid) comes back the
            // same way. A patient that another connection has locked takes no session.
            return TryHandle(() =>
            {
                // The lock is checked before anything is deserialized or stored, so a locked
                // patient gets no session at all. A NoahException goes through TryHandle rather
                // than producing a 400.
                if (PatientLocks.IsPatientLockedByOther(patientId, connectionGuid))
                    throw new NoahException("The patient is locked by another connection.");
                // The body is converted twice: the JSON string becomes the REST Session, which is
                // then mapped to the data object. A body that is not valid Session JSON throws
                // here in JsonConvert.
                NoahDataObjects.Session stored = ModelMapper.Map<_Session, NoahDataObjects.Session>(JsonConvert.DeserializeObject<_Session>(session));
                // The route's patient id overrides the one in the JSON. For example, a body naming
                // patient 7 posted to api/patients/42/sessions is stored under 42.
                stored.m_intN_PatientID = patientId;
                // PutSession takes the object by ref and replaces it, so stored then holds the
                // saved version. The reply maps that version back and serializes it to a JSON
                // string again.
                NoahDataManager.PutSession(ref stored);
                return Request.CreateResponse(HttpStatusCode.OK, JsonConvert.SerializeObject(ModelMapper.Map<NoahDataObjects.Session, _Session>(stored)));
            });
        }

        [Route("{patientId}/sessions")]
        [ResponseType(typeof(List<_Session>))]
        [SwaggerResponse(HttpStatusCode.BadRequest,
            type: typeof(ResourceErrorResponse<ModelValidationError>))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetPatientSessions([FromUri] int patientId)
        {
            // The data manager's array is mapped into a List of REST sessions. There is no
            // existence check, so an unknown id does not produce a 400 here.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK,
                ModelMapper.Map<NoahDataObjects.Session[], List<_Session>>(NoahDataManager.GetSessionsAsync(patientId).GetAwaiter().GetResult())));
        }

        [Route("{patientId}/setup")]
        [ResponseType(typeof(string))]
        [SwaggerResponse(HttpStatusCode.BadRequest,
           type: typeof(ResourceErrorResponse<ModelValidationError>))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetPatientSetup([FromUri] int patientId, int moduleId)
        {
            // The module's setup data in base64; null when the patient has none.
            return TryHandle(() =>
            {
                // moduleId is a query value; together with the route's patient id it selects one
                // setup's raw bytes.
                byte[] setupData = NoahDataManager.GetPatientSetupAsync(patientId, moduleId).GetAwaiter().GetResult();
                // The bytes go out as base64 text; for example, {1, 2, 3} becomes "AQID". A null
                // result stays null rather than becoming an empty string.
                return Request.CreateResponse(HttpStatusCode.OK, setupData == null ? null : Convert.ToBase64String(setupData));
            });
        }

        [Route("setups/{moduleId}")]
        [ResponseType(typeof(Privevex.Noah.NoahServerRESTModel.PatientSetup[]))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetPatientSetupsByModuleId([FromUri] int moduleId)
        {
            // No patient id is involved: only the route's moduleId selects the setups. The server
            // library's PatientSetup array is mapped to the REST array.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK,
                ModelMapper.Map<NoahServerLib.PatientSetup[], Privevex.Noah.NoahServerRESTModel.PatientSetup[]>(NoahDataManager.GetPatientSetupForCompanyModulesAsync(moduleId).GetAwaiter().GetResult())));
        }

        [Route("{patientId}/setup")]
        [ResponseType(typeof(bool))]
        [SwaggerResponse(HttpStatusCode.BadRequest,
           type: typeof(ResourceErrorResponse<ModelValidationError>))]
        [HttpPut]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PutPatientSetup([FromUri] int patientId, int moduleId, [FromBody] UpdatePatientSetup setupRequest) {
            return TryHandle(() =>
            {
                // A missing body and a body without SetupData are both rejected with a 400. An
                // empty byte array is not null, so it passes and is handed on.
                if (setupRequest == null || setupRequest.SetupData == null)
                    return InvalidModel(setupRequest, "The body holds no setup data.");
                // The patient comes from the route and the module from the query. The reply is
                // true once the call returns without throwing.
                NoahDataManager.PutPatientSetupAsync(patientId, moduleId, setupRequest.SetupData).GetAwaiter().GetResult();
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }

        [Route("{patientId}/setups")]
        [ResponseType(typeof(bool))]
        [SwaggerResponse(HttpStatusCode.BadRequest,
            type: typeof(ResourceErrorResponse<ModelValidationError>))]
        [HttpDelete]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage DeletePatientSetup([FromUri] int patientId, int moduleId)
        {
            return TryHandle(() =>
            {
                // The route ends in "setups" while the single-setup GET and PUT use "setup". The
                // delete is keyed by patient and module.
                NoahDataManager.DeletePatientSetupAsync(patientId, moduleId).GetAwaiter().GetResult();
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }

        [Route("{patientId}/setups")]
        [ResponseType(typeof(Privevex.Noah.NoahServerRESTModel.PatientSetup[]))]
        [SwaggerResponse(HttpStatusCode.BadRequest,
            type: typeof(ResourceErrorResponse<ModelValidationError>))]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage GetPatientSetups([FromUri] int patientId, int moduleId)
        {
            // This action shares the {patientId}/setups route with DeletePatientSetup, and the
            // HTTP verb tells them apart. The array is mapped the same way as in
            // GetPatientSetupsByModuleId.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK,
                ModelMapper.Map<NoahServerLib.PatientSetup[], Privevex.Noah.NoahServerRESTModel.PatientSetup[]>(NoahDataManager.GetPatientsSetupAsync(patientId, moduleId).GetAwaiter().GetResult())));
        }

        [Route("{patientId}/lock")]
        [ResponseType(typeof(PutLockPatientResponse))]
        [HttpPut]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PutLock([FromUri]int patientId, int userId, Guid connectionGuid)
        {
            return TryHandle(() =>
            {
                // LockPatient reports the lock holder through its out values. These are returned
                // whether or not this call got the lock, so a refused client learns the holder's
                // user and connection.
                bool locked = PatientLocks.LockPatient(patientId, userId, connectionGuid, out int lockedByUserId, out Guid lockedByConnectionGuid);
                return Request.CreateResponse(HttpStatusCode.OK, new PutLockPatientResponse { Locked = locked, LockedByUserID = lockedByUserId, LockedByConnectionGuid = lockedByConnectionGuid });
            });
        }

        [Route("{patientId}/unlock")]
        [ResponseType(typeof(bool))]
        [HttpPut]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PutUnlock([FromUri] int patientId, Guid connectionGuid)
        {
            // The connection guid picks whose lock is released, and the manager's bool is the
            // reply.
            return TryHandle(() => Request.CreateResponse(HttpStatusCode.OK, PatientLocks.UnlockPatient(patientId, connectionGuid)));
        }

        [Route("{patientId}/unlock-lock")]
        [ResponseType(typeof(PutLockPatientResponse))]
        [HttpPut]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PutUnlockLock([FromUri]int patientId, Guid oldConnectionGuid, int userId, Guid connectionGuid)
        {
            return TryHandle(() =>
            {
                // One manager call moves the patient's lock from oldConnectionGuid to
                // connectionGuid for userId. The holder is reported the same way as in PutLock.
                bool locked = PatientLocks.UnlockLockPatient(patientId, oldConnectionGuid, userId, connectionGuid, out int lockedByUserId, out Guid lockedByConnectionGuid);
                return Request.CreateResponse(HttpStatusCode.OK, new PutLockPatientResponse { Locked = locked, LockedByUserID = lockedByUserId, LockedByConnectionGuid = lockedByConnectionGuid });
            });
        }

        [Route("unlock-all")]
        [ResponseType(typeof(bool))]
        [HttpPut]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage UnlockAll()
        {
            return TryHandle(() =>
            {
                // Releases every patient lock the manager holds, whoever owns it. The reply is
                // true once the call returns without throwing.
                PatientLocks.UnlockAllPatients();
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }

        [Route("{patientId}/signal-updated")]
        [ResponseType(typeof(bool))]
        [HttpPost]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResponseMessage PostPatientUpdatedEvent([FromUri] int patientId, int cookie)
        {
            // Every client connected with a callback gets the event.
            return TryHandle(() =>
            {
                // The parameter string joins the id and the cookie with a semicolon. For example,
                // patient 42 with cookie 7 is sent as "42;7".
                ServerManager.NotificationManager.Notify(new NoahServerLib.NotifyEventArgs(NoahServerCore.NotificationManager.PatientUpdatedEvent, patientId + ";" + cookie));
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });
        }
    }
}
