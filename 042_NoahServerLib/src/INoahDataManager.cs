/*
 * Declares every store operation of the server: patients with their identifications and setups,
 * users and their setups, sessions, actions with their data, fast views and references, unbound
 * actions, archives, the HIPAA log, manufacturers and app permissions. Members that hand an object
 * back through a ref argument, or byte arrays through out arguments, are synchronous; the rest
 * return Tasks.
 */
using System;
using System.Threading.Tasks;
using NoahDataObjects;

namespace NoahServerLib
{
    /// <summary>
    /// The server's database manager (patients, sessions, actions). The Task members serve the
    /// server's own callers; over remoting only the synchronous ones marshal (a Task does not).
    /// </summary>
    public interface INoahDataManager
    {
        Task ConnectAsync();

        /// <summary>
        /// The same patient can be fetched by its int id or by its Guid; the argument's type picks
        /// the overload.
        /// </summary>
        Task<Patient> GetPatientAsync(int patientID);
        Task<Patient> GetPatientAsync(Guid patientguid);
        Task<Patient> PutPatientAsync(Patient patient);
        /// <summary>
        /// Answers an array of patient ids, so a caller must handle no match or several matches for
        /// one identification and manufacturer id.
        /// </summary>
        Task<int[]> GetPatientFromIdentificationAsync(string identification, int manufactureID);
        Task PutPatientIdentificationAsync(int patientID, int manufactureID, string identification);
        Task DeletePatientIdentificationAsync(int patientID, int manufactureID, string identification);

        /// <summary>
        /// The plural form answers PatientSetup records that each carry their patient and module
        /// ids; the singular form answers only the data bytes of one patient and module.
        /// </summary>
        Task<PatientSetup[]> GetPatientsSetupAsync(int patientId, int moduleId);
        Task<byte[]> GetPatientSetupAsync(int patientID, int moduleID);
        Task PutPatientSetupAsync(int patientID, int moduleID, byte[] setupData);
        Task DeletePatientSetupAsync(int patientID, int moduleID);
        Task<PatientSetup[]> GetPatientSetupForCompanyModulesAsync(int moduleId);

        Task<User> GetUserAsync(int id);
        /// <summary>
        /// A user can be fetched by int id, Guid or name; a string argument picks the name lookup.
        /// </summary>
        Task<User> GetUserAsync(Guid userGuid);
        Task<User> GetUserAsync(string UserName);
        Task<byte[]> GetUserSetupAsync(int userID, int moduleID);
        Task PutUserSetupAsync(int userID, int moduleID, byte[] setupData);
        Task DeleteUserSetupAsync(int userID, int moduleID);

        /// <summary>
        /// The session goes by ref, so the implementation can put the stored session back into the
        /// caller's variable; callers must pass a variable, not a property or an expression.
        /// </summary>
        void PutSession(ref Session session);
        Task<Session[]> GetSessionsAsync(int patientID);
        Task<Session> GetSessionAsync(int sessionID);
        Task<Session> GetSessionAsync(Guid sessionGuid);
        Task DeleteSessionAsync(int sessionID);

        /// <summary>
        /// Action is written with its namespace because using System brings in System.Action, and
        /// the bare name would be ambiguous. The action goes by ref like PutSession, and its public
        /// and private data travel as separate byte arrays.
        /// </summary>
        void PutAction(ref NoahDataObjects.Action action, byte[] publicData, byte[] privateData, bool modifyFastView, FastView fastView, bool modifyActionRefs, int[] actionReferenceIds);
        Task<NoahDataObjects.Action> GetActionAsync(int actionid);
        Task<NoahDataObjects.Action> GetActionAsync(Guid actionGuid);
        /// <summary>
        /// Both overloads take an int first, but this one takes a session id and the next takes a
        /// patient id plus a filter. Swapping them still compiles but asks for other records.
        /// </summary>
        Task<NoahDataObjects.Action[]> GetActionsAsync(int sessionID);
        Task<NoahDataObjects.Action[]> GetActionsAsync(int PatientID, ActionFilter ActionFilter);
        Task<NoahDataObjects.Action[]> GetActionCollectionAsync(int moduleID);
        void GetActionData(int actionID, out byte[] publicData, out byte[] privateData);
        void GetFastView(int actionID, out FastView fastView);
        Task<int[]> GetActionReferencesAsync(int actionId);
        Task PutActionReferencesAsync(int actionID, int[] actionReferences);
        Task DeleteFastViewAsync(int actionID);
        Task DeleteActionAsync(int actionID);
        /// <summary>
        /// Unbound actions have their own members for data, references, archives and deletion,
        /// alongside those of bound actions.
        /// </summary>
        Task<int[]> GetUnBoundActionIDsAsync(DateTime startDate, DateTime endDate);
        Task<UnBoundAction> GetUnBoundActionAsync(int ActionID);
        Task<UnBoundAction[]> GetUnBoundActionsAsync(int[] actionIDs);
        void PutUnBoundAction(ref UnBoundAction action, byte[] publicData, byte[] privateData);
        void GetUnBoundActionData(int actionID, out byte[] publicData, out byte[] privateData);
        Task<int[]> GetUnBoundActionReferencesAsync(int actionID);
        Task PutUnBoundActionReferencesAsync(int actionID, int[] actionReferences);
        Task DeleteUnBoundActionReferencesAsync(int actionID);
        Task DeleteUnBoundActionAsync(int actionID);
        /// <summary>
        /// The HIPAA log types come from NoahDataInterfaces, not NoahDataObjects, so they are named
        /// in full.
        /// </summary>
        Task HIPAALogAddRecAsync(NoahDataInterfaces.HIPAALogRec hlr);
        Task<NoahDataInterfaces.HIPAALogCapabilities> HIPAALogGetCapabiltiesAsync();
        Task<AppPermission[]> GetAppPermissionsAsync();
        Task<System.Collections.Generic.List<NoahGlobalObjects.Manufacturer>> GetManufacturersAsync();
        /// <summary>
        /// Each archive member takes the id of an action. ArchiveActionAsync answers one Action,
        /// while GetArchivedActionsAsync answers the array kept for that id.
        /// </summary>
        Task<NoahDataObjects.Action> ArchiveActionAsync(int actionID);
        Task<NoahDataObjects.Action[]> GetArchivedActionsAsync(int actionID);
        Task DeleteArchivedActionsAsync(int actionID);
        Task<UnBoundAction> ArchiveUnBoundActionAsync(int actionID);
        Task<UnBoundAction[]> GetArchivedUnBoundActionsAsync(int actionID);
        Task DeleteArchivedUnBoundActionsAsync(int actionID);
        /// <summary>
        /// Setup reads are narrowed by manufacturer id and an array of keys, and
        /// GetManufacturerSetupKeysAsync lists the keys.
        /// </summary>
        Task<ManufacturerSetup[]> GetManufacturerSetupAsync(int manufacturerid, string[] keys);
        Task<string[]> GetManufacturerSetupKeysAsync(int manufacturerid);
        Task PutManufacturerSetupAsync(ManufacturerSetup[] setupdata);
        Task PutAppPermissionsAsync(AppPermission[] appPermissions);
        Task DelAppPermissionsAsync(AppPermission[] appPermissions);
    }
}
