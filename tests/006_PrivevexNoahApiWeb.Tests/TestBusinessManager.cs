/*
 * Serves as an in-memory IBusinessManager for the controller tests. Every method first calls Log,
 * which records the call name, the argument of interest and the identity context, and then throws
 * `ThrowOnNextCall` once if a test has set it. After that the method reads or changes the public
 * collections. Tests fill Patients, Sessions, Actions, FastViews and Chunks beforehand, then
 * inspect Calls, Received and LastContext afterwards. Text searches match the patient's full name
 * without regard to case, and every paged answer goes through Page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privevex.Noah.Cloud.Model;
using Privevex.Noah.Interface;
using Privevex.Noah.Public.Model;
using Action = Privevex.Noah.Public.Model.Action;
using ConnectionStatus = Privevex.Noah.Public.Model.ConnectionStatus;

namespace Privevex.Noah.Api.Web.Tests
{
    /// <summary>
    /// The data the tests give the controllers: patients, sessions and actions in lists, and what
    /// each call received.
    /// </summary>
    public class TestBusinessManager : IBusinessManager
    {
        /// <summary>
        /// These collections are read and changed in place by the methods below, so a test sees
        /// every change a request made.
        /// </summary>
        public readonly List<Patient> Patients = new List<Patient>();
        public readonly List<Session> Sessions = new List<Session>();
        public readonly List<Action> Actions = new List<Action>();
        public readonly Dictionary<int, FastView> FastViews = new Dictionary<int, FastView>();
        public readonly Dictionary<Guid, string> Chunks = new Dictionary<Guid, string>();
        /// <summary>
        /// Holds every call name in the order the calls arrive, with repeats kept.
        /// </summary>
        public readonly List<string> Calls = new List<string>();
        /// <summary>
        /// Gets only non-null arguments, so its positions do not line up with those in Calls.
        /// </summary>
        public readonly List<object> Received = new List<object>();
        /// <summary>
        /// Changes only when a call passes a context, so it keeps the most recent one.
        /// </summary>
        public IdentityContext LastContext;
        /// <summary>
        /// Makes the next call of any kind fail with this exception, and only that one call.
        /// </summary>
        public Exception ThrowOnNextCall;

        /// <summary>
        /// The call is recorded before the exception is thrown, so a failed call still appears in
        /// Calls. The field is cleared before throwing, so later calls succeed again. The return
        /// value is always null.
        /// </summary>
        object Log(string call, object received = null, IdentityContext context = null)
        {
            Calls.Add(call);
            if (received != null) Received.Add(received);
            if (context != null) LastContext = context;
            var e = ThrowOnNextCall;
            ThrowOnNextCall = null;
            if (e != null) throw e;
            return null;
        }

        /// <summary>
        /// The matches are materialized once, so TotalCount counts all of them while Patients holds
        /// only one page. Pages start at zero: with 25 matches, page 2 and pageSize 10 skip 20 and
        /// take 5, and TotalCount is 25.
        /// </summary>
        PatientSearch Page(IEnumerable<Patient> found, int page, int pageSize)
        {
            var list = found.ToList();
            return new PatientSearch { Patients = list.Skip(page * pageSize).Take(pageSize).ToList(), Page = page, PageSize = pageSize, TotalCount = list.Count };
        }

        /// <summary>
        /// Searches "FirstName LastName" joined by a space, ignoring case, so "ann sm" finds Ann
        /// Smith. An empty text matches every patient because IndexOf returns 0 for it.
        /// </summary>
        IEnumerable<Patient> Search(string text) => Patients.Where(p => (p.FirstName + " " + p.LastName).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);

        /// <summary>
        /// Only a request for ActionConverter gets data: one converter from format 500 to 502.
        /// Every other type gets an empty list.
        /// </summary>
        public List<T> GetObjectList<T>() { Log("GetObjectList"); return typeof(T) == typeof(ActionConverter) ? new List<T> { (T)(object)new ActionConverter { Name = "500to502", DataTypeCode = 1, FromFormat = 500, ToFormat = 502 } } : new List<T>(); }
        /// <summary>
        /// The permission ID repeats the module's numeric value, so tests can tell which module was
        /// asked for.
        /// </summary>
        public List<AppPermission> GetMobileAppPermissions(MobileModule module) { Log("GetMobileAppPermissions", module); return new List<AppPermission> { new AppPermission { PermissionID = (int)module, Name = "read" } }; }
        public List<AppPermission> GetMobileAppRequiredFields(MobileModule module) { Log("GetMobileAppRequiredFields", module); return new List<AppPermission> { new AppPermission { PermissionID = (int)module, Name = "LastName", Required = true } }; }
        public void RegisterApps(AppRegInfo appsRegistration) => Log("RegisterApps", appsRegistration);
        public void UnRegisterApps(int id) => Log("UnRegisterApps", id);
        public void AuditLog(string logEntry) => Log("AuditLog", logEntry);
        public void SaveConnectionStatus(ConnectionStatus connectionStatus) => Log("SaveConnectionStatus", connectionStatus);
        /// <summary>
        /// A later chunk with the same Id overwrites the earlier one. GetDataChunk throws
        /// KeyNotFoundException for an id that was never saved.
        /// </summary>
        public void SaveDataChunk(DataChunk dataChunk, string identity) { Log("SaveDataChunk", identity); Chunks[dataChunk.Id] = dataChunk.Data; }
        public string GetDataChunk(Guid id) { Log("GetDataChunk"); return Chunks[id]; }
        /// <summary>
        /// Compares only the last name, exactly, and skips the patient with the given id, so a
        /// patient may keep its own name. typeId is only logged.
        /// </summary>
        public bool IsNameAvailable(string name, int id, int typeId) { Log("IsNameAvailable", typeId); return !Patients.Any(p => p.LastName == name && p.Id != id); }
        public List<Manufacturer> GetAllManufacturers() { Log("GetAllManufacturers"); return new List<Manufacturer> { new Manufacturer { Code = 7, Name = "Maker" } }; }
        public NoahServerSettings GetNoahServerSettings() { Log("GetNoahServerSettings"); return new NoahServerSettings { ServerName = "127.0.0.1", ServerPort = 8086 }; }
        /// <summary>
        /// The user name comes from the current thread's principal and is null when there is none.
        /// </summary>
        public User GetCurrentUser() { Log("GetCurrentUser"); return new User { Id = 1, UserName = System.Threading.Thread.CurrentPrincipal?.Identity?.Name }; }
        readonly List<LocalRemoteHostInfo> hostInfos = new List<LocalRemoteHostInfo>();
        /// <summary>
        /// LastOrDefault makes the most recently added entry for a remote host win. The result is
        /// null if that host was never added.
        /// </summary>
        public LocalRemoteHostInfo GetLocalRemoteHostInfo(Guid remoteHostID) { Log("GetLocalRemoteHostInfo"); return hostInfos.LastOrDefault(h => h.RemoteHostID == remoteHostID); }
        public void AddLocalRemoteHostInfo(LocalRemoteHostInfo remoteHostInfo) { Log("AddLocalRemoteHostInfo"); hostInfos.Add(remoteHostInfo); }

        /// <summary>
        /// The new id is the count plus one: with two patients stored, the next one gets 3. The id
        /// is written into the object the caller passed.
        /// </summary>
        public Patient NewPatient(IdentityContext context, Patient patient) { Log("NewPatient", patient, context); patient.Id = Patients.Count + 1; Patients.Add(patient); return patient; }
        /// <summary>
        /// Replaces by id and moves the patient to the end of the list. If no patient has that id,
        /// the patient is simply added.
        /// </summary>
        public Patient UpdatePatient(IdentityContext context, Patient patient) { Log("UpdatePatient", patient, context); Patients.RemoveAll(p => p.Id == patient.Id); Patients.Add(patient); return patient; }
        public IEnumerable<Patient> GetPatients(IdentityContext context) { Log("GetPatients", null, context); return Patients; }
        /// <summary>
        /// Returns every match as one page: page 0 with int.MaxValue skips nothing.
        /// </summary>
        public PatientSearch GetPatients(IdentityContext context, string searchText) { Log("GetPatients(text)", searchText, context); return Page(Search(searchText), 0, int.MaxValue); }
        public PatientSearch GetPatients(IdentityContext context, string searchText, int page, int pageSize) { Log("GetPatients(text,page)", searchText, context); return Page(Search(searchText), page, pageSize); }
        /// <summary>
        /// Of the filter, only Page and PageSize are used, and they page over all patients.
        /// </summary>
        public PatientSearch GetUpdatedPatients(IdentityContext context, UpdatedPatientsSearchFilter filter) { Log("GetUpdatedPatients", filter, context); return Page(Patients, filter.Page, filter.PageSize); }
        public string AddPatientIdentification(IdentityContext context, int patientId, string identification) { Log("AddPatientIdentification", identification, context); return identification; }
        public string DeletePatientIdentification(IdentityContext context, int patientId, string identification) { Log("DeletePatientIdentification", identification, context); return identification; }
        public PatientSearch GetPatientsFromIdentification(IdentityContext context, string identification, int page, int pageSize) { Log("GetPatientsFromIdentification", identification, context); return Page(Patients, page, pageSize); }
        public Patient GetPatient(IdentityContext context, int patientId) { Log("GetPatient", patientId, context); return Patients.FirstOrDefault(p => p.Id == patientId); }
        public IEnumerable<Session> GetSessions(IdentityContext context, int patientId) { Log("GetSessions", patientId, context); return Sessions.Where(s => s.PatientId == patientId); }
        /// <summary>
        /// Single throws if no session, or more than one, has this patient and session id.
        /// </summary>
        public Session GetSession(IdentityContext context, int patientId, int sessionId) { Log("GetSession", sessionId, context); return Sessions.Single(s => s.PatientId == patientId && s.Id == sessionId); }
        public IEnumerable<Action> GetActions(IdentityContext context, int patientId, int sessionId) { Log("GetActions", sessionId, context); return Actions.Where(a => a.PatientId == patientId && a.SessionId == sessionId); }
        /// <summary>
        /// Finds the action by actionId alone. The format is only logged.
        /// </summary>
        public Action GetAction(IdentityContext context, int patientId, int sessionId, int actionId, int? format) { Log("GetAction", format, context); return Actions.Single(a => a.Id == actionId); }
        /// <summary>
        /// A null createDate is logged as "no date". The action is given the patient id and the
        /// next id, counted the same way as for patients.
        /// </summary>
        public Action NewAction(IdentityContext context, int patientId, Action action, string createDate) { Log("NewAction(id)", createDate ?? "no date", context); action.PatientId = patientId; action.Id = Actions.Count + 1; Actions.Add(action); return action; }
        /// <summary>
        /// Resolves the guid to a patient id, and throws if no patient, or more than one, has it.
        /// It then adds through the id overload, so Calls gets both "NewAction(guid)" and
        /// "NewAction(id)".
        /// </summary>
        public Action NewAction(IdentityContext context, Guid patientGuid, Action action) { Log("NewAction(guid)", patientGuid, context); return NewAction(context, Patients.Single(p => p.PatientGuid == patientGuid).Id, action, null); }
        /// <summary>
        /// Forces the given id onto the action and replaces any stored action with that id, moving
        /// it to the end.
        /// </summary>
        public Action UpdateAction(IdentityContext context, int patientId, int sessionId, int actionId, Action action) { Log("UpdateAction", action, context); action.Id = actionId; Actions.RemoveAll(a => a.Id == actionId); Actions.Add(action); return action; }
        /// <summary>
        /// Keeps the patient's actions whose data type code is in the filter's list.
        /// </summary>
        public IEnumerable<Action> GetFilteredActions(IdentityContext context, int patientId, ActionFilter filter) { Log("GetFilteredActions", filter, context); return Actions.Where(a => a.PatientId == patientId && filter.DataTypeCodes.Contains(a.DataTypeCode)); }
        public IEnumerable<Action> GetActionsForPatient(IdentityContext context, int patientId) { Log("GetActionsForPatient", patientId, context); return Actions.Where(a => a.PatientId == patientId); }
        /// <summary>
        /// Returns all stored actions whatever the filter says.
        /// </summary>
        public ActionSearch GetUpdatedActions(IdentityContext context, UpdatedActionsSearchFilter filter) { Log("GetUpdatedActions", filter, context); return new ActionSearch { Actions = Actions, TotalCount = Actions.Count }; }
        /// <summary>
        /// Throws KeyNotFoundException if no fast view was stored for the action.
        /// </summary>
        public FastView GetFastView(IdentityContext context, int patientId, int sessionId, int actionId) { Log("GetFastView", actionId, context); return FastViews[actionId]; }
        public FastView UpdateFastView(IdentityContext context, int patientId, int sessionId, int actionId, FastView fastView) { Log("UpdateFastView", fastView, context); fastView.ActionId = actionId; FastViews[actionId] = fastView; return fastView; }
        /// <summary>
        /// Sent is true only when some patient has the guid, and the message is echoed back.
        /// </summary>
        public NotificationResponse NewNotification(IdentityContext context, Guid patientGuid, Notification notification) { Log("NewNotification", notification, context); return new NotificationResponse { Sent = Patients.Any(p => p.PatientGuid == patientGuid), Message = notification.Message }; }
        public IEnumerable<string> GetNotificationCategories() { Log("GetNotificationCategories"); return new[] { "Appointment", "Reminder" }; }
    }
}
