/*
 * Declares the business operations as one contract: app registration and permissions, audit and
 * connection status, data chunks, manufacturers, server settings and remote host info, the current
 * user, then patients, sessions, actions, fast views and notifications. The Action and
 * ConnectionStatus aliases pick the public model types, because System has its own Action delegate
 * and the cloud model has its own ConnectionStatus.
 */
using System;
using System.Collections.Generic;
using Privevex.Noah.Cloud.Model;
using Privevex.Noah.Public.Model;
using Action = Privevex.Noah.Public.Model.Action;
using ConnectionStatus = Privevex.Noah.Public.Model.ConnectionStatus;

namespace Privevex.Noah.Interface
{
    /// <summary>
    /// The data behind the Web API: the controllers hand every request on to it. The calls that
    /// take an IdentityContext act for that user and remote host.
    /// </summary>
    public interface IBusinessManager
    {
        List<T> GetObjectList<T>();

        List<AppPermission> GetMobileAppPermissions(MobileModule module);

        List<AppPermission> GetMobileAppRequiredFields(MobileModule module);

        void RegisterApps(AppRegInfo appsRegistration);

        void UnRegisterApps(int id);

        void AuditLog(string logEntry);

        /// <summary>
        /// Takes the public model. A cloud ConnectionStatus is converted first with ToPublicModel,
        /// where IsConnected is true only when Status is Connected.
        /// </summary>
        void SaveConnectionStatus(ConnectionStatus connectionStatus);

        void SaveDataChunk(DataChunk dataChunk, string identity);

        string GetDataChunk(Guid id);

        bool IsNameAvailable(string name, int id, int typeId);

        List<Manufacturer> GetAllManufacturers();

        NoahServerSettings GetNoahServerSettings();

        User GetCurrentUser();

        LocalRemoteHostInfo GetLocalRemoteHostInfo(Guid remoteHostID);

        void AddLocalRemoteHostInfo(LocalRemoteHostInfo remoteHostInfo);

        Patient NewPatient(IdentityContext context, Patient patient);

        Patient UpdatePatient(IdentityContext context, Patient patient);

        /// <summary>
        /// GetPatients comes in three forms: all patients as a plain sequence, a PatientSearch for
        /// search text, and a PatientSearch for search text with page and pageSize.
        /// </summary>
        IEnumerable<Patient> GetPatients(IdentityContext context);

        PatientSearch GetPatients(IdentityContext context, string searchText);

        PatientSearch GetPatients(IdentityContext context, string searchText, int page, int pageSize);

        PatientSearch GetUpdatedPatients(IdentityContext context, UpdatedPatientsSearchFilter filter);

        string AddPatientIdentification(IdentityContext context, int patientId, string identification);

        string DeletePatientIdentification(IdentityContext context, int patientId, string identification);

        /// <summary>
        /// Pages the same way as the paged text search, but looks up patients by an identification
        /// string.
        /// </summary>
        PatientSearch GetPatientsFromIdentification(IdentityContext context, string identification, int page, int pageSize);

        Patient GetPatient(IdentityContext context, int patientId);

        IEnumerable<Session> GetSessions(IdentityContext context, int patientId);

        Session GetSession(IdentityContext context, int patientId, int sessionId);

        IEnumerable<Action> GetActions(IdentityContext context, int patientId, int sessionId);

        Action GetAction(IdentityContext context, int patientId, int sessionId, int actionId, int? format);

        /// <summary>
        /// createDate is the text the caller sent, or null.
        /// </summary>
        Action NewAction(IdentityContext context, int patientId, Action action, string createDate);

        /// <summary>
        /// Addresses the patient by Guid instead of by int id and, unlike the other overload, takes
        /// no createDate text.
        /// </summary>
        Action NewAction(IdentityContext context, Guid patientGuid, Action action);

        Action UpdateAction(IdentityContext context, int patientId, int sessionId, int actionId, Action action);

        /// <summary>
        /// The filtered and per-patient lookups return actions as a plain sequence; only the
        /// updated-actions filter returns an ActionSearch.
        /// </summary>
        IEnumerable<Action> GetFilteredActions(IdentityContext context, int patientId, ActionFilter filter);

        IEnumerable<Action> GetActionsForPatient(IdentityContext context, int patientId);

        ActionSearch GetUpdatedActions(IdentityContext context, UpdatedActionsSearchFilter filter);

        FastView GetFastView(IdentityContext context, int patientId, int sessionId, int actionId);

        FastView UpdateFastView(IdentityContext context, int patientId, int sessionId, int actionId, FastView fastView);

        /// <summary>
        /// Like the Guid overload of NewAction, this addresses the patient by Guid, and it answers
        /// with a NotificationResponse.
        /// </summary>
        NotificationResponse NewNotification(IdentityContext context, Guid patientGuid, Notification notification);

        IEnumerable<string> GetNotificationCategories();
    }
}
