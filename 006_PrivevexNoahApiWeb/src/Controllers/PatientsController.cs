/*
 * Exposes patient data over HTTP, covering patients, identifications, sessions, actions, fast
 * views and notifications. Almost every action runs the same two steps. First it calls
 * VersionAndContextHelper.CheckVersionGetContext with the current request, the authenticated user
 * name and its own method name. Then it forwards that returned context, plus the route, query or
 * body values, to the injected IBusinessManager, and returns the result unchanged. The controller
 * holds no state apart from the business manager, so all lookups, validation and persistence
 * happen behind that interface.
 */
using Privevex.Noah.Interface;
using Privevex.Noah.Public.Model;
using Privevex.Noah.Common;
using Privevex.Noah.Api.Web.Helper;
using System;
using System.Collections.Generic;
using System.Web.Http;
using System.Web.Http.Description;
using Action = Privevex.Noah.Public.Model.Action;

namespace Privevex.Noah.Api.Web.Controllers
{
    /// <summary>
    /// Both attributes apply to every action in the class. Because of Authorize, Web API rejects
    /// unauthenticated requests before any action runs, so User.Identity.Name always comes from an
    /// authenticated principal.
    /// </summary>
    [NoahMobileExceptionFilter]
    [Authorize]
    public class PatientsController : ApiController
    {
        /// <summary>
        /// This is the only dependency and the single target of every call below. It is assigned
        /// once in the constructor and never replaced.
        /// </summary>
        private readonly IBusinessManager businessManager;
        /// <summary>
        /// Web API has to resolve IBusinessManager when it creates the controller, so the
        /// configured dependency resolver must be able to supply it.
        /// </summary>
        public PatientsController(IBusinessManager businessManager)
        {
            this.businessManager = businessManager;
        }

        #region New Patient
        [FctVersion(Version = "1.0")]
        [Route("api/patients")]
        [HttpPost]
        public Patient NewPatient(Patient patient)
        {
            // The context is built before the business call and passed as its first argument, so
            // the user and action name reach the business layer. If the helper throws, the
            // business manager is never called.
            var context = VersionAndContextHelper.CheckVersionGetContext(Request, User.Identity.Name, nameof(NewPatient));
            return businessManager.NewPatient(context, patient);
        }
        #endregion

        #region Put Patient
        [FctVersion(Version = "1.0")]
        [Route("api/patients")]
        [HttpPut]
        public Patient PutPatient(Patient patient)
        {
            var context = VersionAndContextHelper.CheckVersionGetContext(Request, User.Identity.Name, nameof(PutPatient));
            return businessManager.UpdatePatient(context, patient);
        }
        #endregion

        #region Get Patients
        /// <summary>
        /// Three GET actions share the route api/patients, and Web API picks one by the query
        /// parameters it can bind. A request with no query goes here. A request with ?searchtext=ab
        /// goes to the one-argument overload. A request with
        /// ?searchtext=ab&amp;page=2&amp;pageSize=20 goes to the three-argument overload.
        /// </summary>
        [FctVersion(Version = "1.0")]
        [HttpGet]
        [Route("api/patients")]
        public IEnumerable<Patient> GetPatients()
        {
            var context = VersionAndContextHelper.CheckVersionGetContext(Request, User.Identity.Name, nameof(GetPatients));
            return businessManager.GetPatients(context);
        }

        [Route("api/patients")]
        [HttpGet]
        [FctVersion(Version = "1.0")]
        public PatientSearch GetPatients(string searchtext)
        {
            // nameof yields "GetPatients" for all three overloads, so the helper cannot tell them
            // apart by name.
            var context = VersionAndContextHelper.CheckVersionGetContext(Request, User.Identity.Name, nameof(GetPatients));
            return businessManager.GetPatients(context, searchtext);
        }

        /// <summary>
        /// page and pageSize are non-nullable ints passed straight through, and no range check on
        /// them happens here.
        /// </summary>
        [FctVersion(Version = "1.0")]
        [HttpGet]
        [Route("api/patients")]
        public PatientSearch GetPatients(string searchtext, int page, int pageSize)
        {
            var context = VersionAndContextHelper.CheckVersionGetContext(Request, User.Identity.Name, nameof(GetPatients));
            return businessManager.GetPatients(context, searchtext, page, pageSize);
        }

        /// <summary>
        /// This uses POST so the UpdatedPatientsSearchFilter can travel in the request body rather
        /// than the query string.
        /// </summary>
        [FctVersion(Version = "1.0")]
        [HttpPost]
        [Route("api/patients/updates")]
        public PatientSearch GetUpdatedPatients(UpdatedPatientsSearchFilter filter)
        {
            var context = VersionAndContextHelper.CheckVersionGetContext(Request, User.Identity.Name, nameof(GetUpdatedPatients));
            return businessManager.GetUpdatedPatients(context, filter);
        }
        #endregion

        #region Patient Identifications

        /// <summary>
        /// The identification is read from the body because of [FromBody], so it must be sent as a
        /// serialized string, for example "ABC123" in quotes for JSON. The patientId comes from the
        /// route.
        /// </summary>
        [FctVersion(Version = "1.2")]
        [HttpPut]
        [Route("api/patients/{patientId}/identification")]
        public string PutPatientIdentification(int patientId, [FromBody] string identification)
        {
            var context = VersionAndContextHelper.CheckVersionGetContext(Request, User.Identity.Name, nameof(PutPatientIdentification));
            return businessManager.AddPatientIdentification(context, patientId, identification);
        }

        /// <summary>
        /// This is a DELETE, and identification has no [FromBody], so it is bound from the query
        /// string, as in ?identification=ABC123.
        /// </summary>
        [FctVersion(Version = "1.2")]
        [HttpDelete]
        [Route("api/patients/{patientId}/identification")]
        public string DeletePatientIdentification(int patientId, string identification)
        {
            var context = VersionAndContextHelper.CheckVersionGetContext(Request, User.Identity.Name, nameof(DeletePatientIdentification));
            return businessManager.DeletePatientIdentification(context, patientId, identification);
        }

        /// <summary>
        /// Attribute routing ranks the literal segment "identification" ahead of the {patientid}
        /// parameter in GetPatient. A request to api/patients/identification therefore lands here
        /// and is not parsed as a patient id.
        /// </summary>
        [FctVersion(Version = "1.2")]
        [HttpGet]
        [Route("api/patients/identification")]
        public PatientSearch GetPatientsFromIdentification(string identification, int page, int pageSize)
        {
            var context = VersionAndContextHelper.CheckVersionGetContext(Request, User.Identity.Name, nameof(GetPatientsFromIdentification));
            return businessManager.GetPatientsFromIdentification(context, identification, page, pageSize);
        }
        #endregion

        #region Get Patient
        /// <summary>
        /// ResponseType documents the returned type for Web API's API description, which is used
        /// for things like help pages. It does not change the response itself.
        /// </summary>
        [ResponseType(typeof(Patient))]
        [FctVersion(Version = "1.0")]
        [HttpGet]
        [Route("api/patients/{patientid}")]
        public Patient GetPatient(int patientid)
        {
            var context = VersionAndContextHelper.CheckVersionGetContext(Request, User.Identity.Name, nameof(GetPatient));
            return businessManager.GetPatient(context, patientid);
        }

        #endregion

        #region Get Sessions
        [FctVersion(Version = "1.0")]
        [HttpGet]
        [Route("api/patients/{patientid}/sessions")]
        public IEnumerable<Session> GetSessions(int patientid)
        {
            var context = VersionAndContextHelper.CheckVersionGetContext(Request, User.Identity.Name, nameof(GetSessions));
            return businessManager.GetSessions(context, patientid);
        }

        [FctVersion(Version = "1.0")]
        [HttpGet]
        [Route("api/patients/{patientid}/sessions/{sessionid}")]
        public Session GetSession(int patientid, int sessionid)
        {
            var context = VersionAndContextHelper.CheckVersionGetContext(Request, User.Identity.Name, nameof(GetSession));
            return businessManager.GetSession(context, patientid, sessionid);
        }

        [FctVersion(Version = "1.0")]
        [HttpGet]
        [Route("api/patients/{patientid}/sessions/{sessionid}/actions")]
        public IEnumerable<Action> GetActions(int patientid, int sessionid)
        {
            var context = VersionAndContextHelper.CheckVersionGetContext(Request, User.Identity.Name, nameof(GetActions));
            return businessManager.GetActions(context, patientid, sessionid);
        }

        [FctVersion(Version = "1.0")]
        [HttpGet]
        [Route("api/patients/{patientid}/sessions/{sessionid}/actions/{actionid}")]
        public Action GetAction(int patientid, int sessionid, int actionid, int? format = null)
        {
            var context = VersionAndContextHelper.CheckVersionGetContext(Request, User.Identity.Name, nameof(GetAction));
            return businessManager.GetAction(context, patientid, sessionid, actionid, format);
        }

        /// <summary>
        /// The :int constraint means this route only matches numeric ids. This overload passes a
        /// null createDate, so it behaves like the 1.1 overload called without a date.
        /// </summary>
        [FctVersion(Version = "1.0")]
        [HttpPost]
        [Route("api/patients/{patientid:int}/actions")]
        public Action NewAction(int patientId, Action action)
        {
            var context = VersionAndContextHelper.CheckVersionGetContext(Request, User.Identity.Name, nameof(NewAction));
            return businessManager.NewAction(context, patientId, action, null);
        }

        /// <summary>
        /// This shares its route with the overload above. Web API chooses this one when the query
        /// string includes createDate, for example ?createDate=..., and the raw string is forwarded
        /// unparsed.
        /// </summary>
        [FctVersion(Version = "1.1")]
        [HttpPost]
        [Route("api/patients/{patientid:int}/actions")]
        public Action NewAction(int patientId, Action action, string createDate)
        {
            var context = VersionAndContextHelper.CheckVersionGetContext(Request, User.Identity.Name, nameof(NewAction));
            return businessManager.NewAction(context, patientId, action, createDate);
        }

        /// <summary>
        /// This addresses the patient by Guid rather than by numeric id, and the call has no
        /// createDate argument.
        /// </summary>
        [FctVersion(Version = "1.6")]
        [HttpPost]
        [Route("api/patients/byguid/{patientguid}/actions")]
        public Action NewAction(Guid patientGuid, Action action)
        {
            var context = VersionAndContextHelper.CheckVersionGetContext(Request, User.Identity.Name, nameof(NewAction));
            return businessManager.NewAction(context, patientGuid, action);
        }

        /// <summary>
        /// Route tokens such as {patientid} bind to patientId regardless of letter case, because
        /// Web API matches parameter names case-insensitively.
        /// </summary>
        [FctVersion(Version = "1.0")]
        [HttpPut]
        [Route("api/patients/{patientid}/sessions/{sessionid}/actions/{actionid}")]
        public Action PutAction(int patientId, int sessionId, int actionId, Action action)
        {
            var context = VersionAndContextHelper.CheckVersionGetContext(Request, User.Identity.Name, nameof(PutAction));
            return businessManager.UpdateAction(context, patientId, sessionId, actionId, action);
        }

        [FctVersion(Version = "1.0")]
        [HttpPost]
        [Route("api/patients/{patientid}/actions/filter")]
        public IEnumerable<Action> GetFilteredActionsForPatient(int patientid, ActionFilter filter)
        {
            var context = VersionAndContextHelper.CheckVersionGetContext(Request, User.Identity.Name, nameof(GetFilteredActionsForPatient));
            // The ActionFilter comes from the POST body, and patientid comes from the route.
            return businessManager.GetFilteredActions(context, patientid, filter);
        }

        [FctVersion(Version = "1.0")]
        [HttpGet]
        [Route("api/patients/{patientid}/actions")]
        public IEnumerable<Action> GetActionsForPatient(int patientid)
        {
            var context = VersionAndContextHelper.CheckVersionGetContext(Request, User.Identity.Name, nameof(GetActionsForPatient));
            return businessManager.GetActionsForPatient(context, patientid);
        }

        [FctVersion(Version = "1.0")]
        [HttpPost]
        [Route("api/patients/actions/updates")]
        public ActionSearch GetUpdatedActions(UpdatedActionsSearchFilter filter)
        {
            var context = VersionAndContextHelper.CheckVersionGetContext(Request, User.Identity.Name, nameof(GetUpdatedActions));
            return businessManager.GetUpdatedActions(context, filter);
        }

        [FctVersion(Version = "1.6")]
        [HttpGet]
        [Route("api/patients/{patientid}/sessions/{sessionid}/actions/{actionid}/fastview")]
        public FastView GetFastView(int patientid, int sessionid, int actionid)
        {
            var context = VersionAndContextHelper.CheckVersionGetContext(Request, User.Identity.Name, nameof(GetFastView));
            return businessManager.GetFastView(context, patientid, sessionid, actionid);
        }

        [FctVersion(Version = "1.6")]
        [HttpPut]
        [Route("api/patients/{patientid}/sessions/{sessionid}/actions/{actionid}/fastview")]
        public FastView PutFastView(int patientId, int sessionId, int actionId, FastView fastView)
        {
            var context = VersionAndContextHelper.CheckVersionGetContext(Request, User.Identity.Name, nameof(PutFastView));
            return businessManager.UpdateFastView(context, patientId, sessionId, actionId, fastView);
        }

        #endregion

        #region Notifications

        /// <summary>
        /// Send a notification for a specific patient
        /// </summary>
        /// <param name="patientGuid">Patient guid</param>
        /// <param name="notification">Notification to be sent</param>
        /// <returns>Notification Response</returns>
        [FctVersion(Version = "1.6")]
        [HttpPost]
        [Route("api/patients/byguid/{patientguid}/notifications")]
        public NotificationResponse NewNotification(Guid patientGuid, Notification notification)
        {
            var context = VersionAndContextHelper.CheckVersionGetContext(Request, User.Identity.Name, nameof(NewNotification));
            return businessManager.NewNotification(context, patientGuid, notification);
        }

        /// <summary>
        /// Provides available notification Categories
        /// </summary>
        /// <returns>List<string> of notification categories</returns>
        [FctVersion(Version = "1.5")]
        [HttpGet]
        [Route("api/patients/notifications/categories")]
        public IEnumerable<string> GetNotificationCategories()
        {
            // This calls only CheckVersion, so no per-user context is built, and the categories
            // are fetched without any user or patient input.
            VersionAndContextHelper.CheckVersion(Request, nameof(GetNotificationCategories));
            return businessManager.GetNotificationCategories();
        }

        #endregion

    }
}
