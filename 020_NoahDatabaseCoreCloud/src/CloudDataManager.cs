using AutoMapper;
using Noah.Cloud.App.ApiClient;
using Noah.Cloud.App.Public.Model;
using Noah.Cloud.Common.Public.Model;
using NoahDatabaseCoreCloud.Helpers;
using NoahDatabaseCoreCloud.Helpers.Caches;
using NoahDataObjects;
using NoahSystemCS_SharedLib;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace NoahDatabaseCoreCloud
{
    public partial class CloudDataManager
        : IDisposable
    {
        string defaultEventSubscrName = "DefaultEventSubscrName";

        int defaultFetchPerCall = 4800;

        string apiHostname;

        int apiPort;

        ApiClientWrapper client;

        Guid tenantId;

        string bpiToken;

        string idpServerName;

        int idpPortNo;

        IMapper mapper;

        NoahCloudCfgDatabaseAccesslayer cfgDatabaseAccesslayer;

        CacheManager cache;

        bool authenticated;

        /// <summary>
        /// Each lock below is a separate monitor object, so work guarded by one does not block work
        /// guarded by another.
        /// </summary>
        object categoryLock;

        object activityLogLock;

        object genericPatientMetadataLock;

        int currentUserId;

        /// <summary>
        /// Starts false; a Dispose pattern checks it so a second Dispose call does nothing.
        /// </summary>
        bool disposed = false;

        string legacyPatientIdInternalCloudColumn;

        string activeInternalCloudColumn;

        string mergedPatientInternalCloudColumn;

        /// <summary>
        /// Readonly, so the array reference can only be set in the constructor; its elements can
        /// still be replaced.
        /// </summary>
        readonly string[] searchColumns;

        /// <summary>
        /// SortedDictionary keeps keys in the order of the default string comparer, which is
        /// culture-sensitive, so enumeration order can differ from ordinal order. Being readonly,
        /// this reference can only be assigned in the constructor, though its contents can still
        /// change.
        /// </summary>
        readonly SortedDictionary<string, string> patientsColumnsMap;

        #region Constructor / Initializers

        /// <summary>
        /// NoInlining keeps this constructor as its own frame, so stack traces and profilers name
        /// it rather than folding it into the caller. The same attribute on every member below has
        /// the same effect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CloudDataManager(string apiHostname, int apiPort, string bpiToken, string idpServerName, int idpPortNo)
        {


        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandlePreconditionFailedStatus(Exception e)
        {

        }

        #endregion
        #region internal methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task ExternalEventPostCreateAsync(ExternalEventRequest request)
        {

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitializePatientCache(int patientID)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Patient> GetPatientAsync(int patientID)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Patient> GetPatientAsync(Guid patientguid)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeletePatientAsync(int patientId)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.User> GetUserAsync(int id)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.User> GetUserAsync(Guid userGuid)
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int> GetUserIDFromInitialsAsync(string initials)
        {

            return 0;
        }

        /// <summary>
        /// Updates the references for the specified action.
        /// </summary>
        /// <param name="ActionID">The action identifier.</param>
        /// <param name="actionReferences">The references.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task PutActionReferencesAsync(int ActionID, int[] actionReferences)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        Noah.Cloud.App.Public.Model.Action CreateAction(CreateActionLegacyRequest createAction, Guid correlationId)
        {

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Dump(object o)
        {

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        Noah.Cloud.App.Public.Model.Action UpdateAction(int actionId, UpdateActionLegacyRequest updateAction, string eTag, Guid correlationId)
        {

            return null;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        Noah.Cloud.App.Public.Model.Action GetAction(int actionId, bool disableCache = false)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        int[] GetActionReferences(int actionId, bool disableCache = false)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        Noah.Cloud.App.Public.Model.ActionPreview GetActionPreview(int actionId, bool disableCache = false)
        {
            return null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        List<Noah.Cloud.App.Public.Model.Action> GetActionsForSession(int sessionId, bool disableCache = false)
        {
            return null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int[]> GetActionReferencesAsync(int actionId, bool disableCache = false)
        {


            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Action> GetActionAsync(int id)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Action> GetActionAsync(Guid actionGuid)
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<bool> DoesPatientExistsAsync(int patientID)
        {
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void GetPatientsSetup(int moduleId, out int[] patientIds, out int[] moduleIds, out List<byte[]> setups)
        {

            patientIds = null;
            moduleIds = null;
            setups = null;
        }

        /// <summary>
        /// Read an setup from the CloudDataManager
        /// </summary>
        /// <param name="patientId"></param>
        /// <param name="moduleId"></param>
        /// <param name="moduleIds"></param>
        /// <param name="setups"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void GetPatientsSetup(int patientId, int moduleId, out int[] moduleIds, out List<byte[]> setups)
        {
            moduleIds = null;
            setups = null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<byte[]> GetPatientSetupAsync(int patientID, int lModuleID)
        {

            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task PutPatientSetupAsync(int patientID, int lModuleID, byte[] SetupData)
        {

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<bool> DoesUserExistsAsync(int lUserID)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<byte[]> GetUserSetupAsync(int lUserID, int lModuleID)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task PutUserSetupAsync(int userID, int moduleID, byte[] setupData)
        {

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Session> GetSessionAsync(int sessionID)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Session> GetSessionAsync(Guid sessionGuid)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Session[]> GetSessionsForPatientAsync(int patientID)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahSystemCS_SharedLib.Noah4Session[]> GetNoah4SessionsForPatientAsync(int patientId)
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int> PutSessionAsync(int SessionID, int PatientID, DateTime CreateDate)
        {

            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<int> InternalPutSessionAsync(int sessionid, int patientId, DateTime CreateDate)
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<bool> DoesActionExistsAsync(int lActionID)
        {

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<bool> DoesSessionExistsAsync(int lSessionID)
        {
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Action[]> GetActionsForSessionAsync(int sessionID)
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void GetActionData(int lActionID, out byte[] publicData, out byte[] privateData)
        {

            publicData = null;
            privateData = null;
        }

        /// <summary>
        /// Retrieves a fast view from the cloud database
        /// </summary>
        /// <param name="actionID">The ID of the action to which the fast view is attached.</param>
        /// <returns>A <see cref="Task"/> object representing the asynchronous operation.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<NoahDataObjects.FastView> RetrieveFastViewAsync(int actionID)
        {

            return null;
        }

        /// <summary>
        /// Removes a fast view from the cloud database
        /// </summary>
        /// <param name="actionID">The ID of the action to which the fast view is attached.</param>
        /// <returns>A <see cref="Task"/> object representing the asynchronous operation.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task RemoveFastViewAsync(int actionID)
        {

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void GetFastView(int lActionID, out NoahDataObjects.FastView fastView)
        {
            fastView = null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeleteFastViewAsync(int lActionID)
        {

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<bool> GetFastViewsEnabledAsync()
        {

            return false;
        }

        /// <summary>
        /// The action is passed by ref, so a change made here, such as a newly assigned identifier,
        /// is visible to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void PutAction(ref NoahDataObjects.Action refAction, byte[] publicData, byte[] privateData, bool modifyFastView, NoahDataObjects.FastView fastView, bool modifyActionRefs, int[] actionReferenceIds)
        {

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeleteUserSetupAsync(int lUserID, int lModuleID)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeletePatientSetupAsync(int patientID, int lModuleID)
        {

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeleteSessionAsync(int lSessionID)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeleteActionAsync(int lActionID)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeleteActionReferencesAsync(int lActionID)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Action[]> GetActionCollectionAsync(int moduleID)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int> SetPreferenceAsync(int id, byte[] vaPreference, bool bAllowUpdate)
        {

            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<byte[]> GetPreferenceAsync(int id)
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int[]> GetActionIDsWithFastViewAsync(int[] actionIds)
        {

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int[]> GetUnboundActionIDsAsync(System.DateTime startdate, System.DateTime enddate)
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<bool> DoesUnBoundActionExistsAsync(int lActionID)
        {

            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void GetUnBoundActionData(int actionID, out byte[] publicData, out byte[] privateData)
        {

            publicData = null;
            privateData = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.UnBoundAction> GetUnboundActionAsync(int id)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeleteUnBoundActionAsync(int lActionID)
        {

        }
        /// <summary>
        /// The action is passed by ref, so changes made here reach the caller's variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void PutUnBoundAction(ref NoahDataObjects.UnBoundAction action, byte[] publicData, byte[] privateData)
        {

        }

        /// <summary>
        /// Like PutUnBoundAction, but it also takes the reference list and a flag saying whether to
        /// change it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void PutUnBoundAction1(ref NoahDataObjects.UnBoundAction action, byte[] publicData, byte[] privateData, bool modifyActionRefs, int[] actionReferenceIds)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeleteUnBoundActionReferencesAsync(int lActionID)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task PutUnBoundActionReferencesAsync(int actionId, int[] actionReferences)
        {


        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int[]> GetUnBoundActionReferencesAsync(int lActionID)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeletePatientIdentificationAsync(int patientID, int manufactureID, string identification)
        {


        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int[]> GetPatientFromIdentificationAsync(string identification, int manufactureID)
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task PutPatientIdentificationAsync(int patientID, int manufactureID, string identification)
        {


        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int> UpdatePatientIdBackEndSystemPatientIdAsync(int patientid, string besPid)
        {
            return 0;
        }

        /// <summary>
        /// The user is passed by ref, so values filled in here are written back into the caller's
        /// object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void GetImportedValuesForNoah4User(ref NoahSystemCS_SharedLib.Noah4User noah4User)
        {
            return;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahSystemCS_SharedLib.Noah4User[]> GetUsersAsync(bool getImportedValues = false)
        {

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahSystemCS_SharedLib.Noah4User> GetNoah4UserAsync(int userId, bool getImportedValues = false)
        {

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void UploadUserMetaData(NoahSystemCS_SharedLib.Noah4User u, UserAccount srcUser)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int> PutUserAsync(NoahSystemCS_SharedLib.Noah4User u)
        {

            return 0;
        }

        /// <summary>
        /// Finds the default user patient group.
        /// </summary>
        /// <returns>Task&lt;PatientGroup&gt;.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        async Task<Noah.Cloud.App.Public.Model.PatientGroup> FindDefaultUserPatientGroupAsync()
        {

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeleteUserAsync(int userId)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahSystemCS_SharedLib.NoahESUser[]> GetNoahESUserAccountsAsync(Guid[] userAccountIds)
        {

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahSystemCS_SharedLib.Noah4UserRole> GetNoah4UserRoleAsync(int roleId)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahSystemCS_SharedLib.Noah4UserRole[]> GetNoah4UserRolesAsync()
        {

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task PutNoah4UserRoleAsync(NoahSystemCS_SharedLib.Noah4UserRole ur)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahSystemCS_SharedLib.Noah4UserRole> GetNoah4UserRoleFromUserIDAsync(int userId)
        {

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int[]> GetNoah4PatientIdsByFirstLastNameAsync(string firstName, string lastName)
        {

            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        async Task<NoahSystemCS_SharedLib.Noah4Patient[]> GetNoah4PatientsByFirstLastNameAsync(string firstName, string lastName)
        {
            return null;
        }

        /// <summary>
        /// In this body the result is -1, not 0, so callers should compare against -1 when checking
        /// for no match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int> GetPatientIDFromPatientNoAsync(string patientno)
        {
            return -1;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int> GetNoah4PatientsCountAsync(NoahSystemCS_SharedLib.Noah4GetPatients noah4getpatients)
        {
            return 0;
        }
        /// <summary>
        /// QueryTotalNoOfPatients is a nullable passed by ref. Callers pass a variable that may
        /// hold no count and read it again after the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal NoahSystemCS_SharedLib.Noah4Patient[] GetNoah4Patients(NoahSystemCS_SharedLib.Noah4GetPatients noah4getpatients, ref int? QueryTotalNoOfPatients)
        {

            return null;
        }

        /// <summary>
        /// Gets the Noah4 patient count.
        /// </summary>
        /// <returns>Count as Integer.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        async Task<int> GetNoah4PatientsCount()
        {

            return 0;
        }

        /// <summary>
        /// Like GetNoah4Patients, with searchSpecifiedColumns as an extra switch. It shares the
        /// nullable ref total-count argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        NoahSystemCS_SharedLib.Noah4Patient[] GetNoah4PatientsPrivate(NoahSystemCS_SharedLib.Noah4GetPatients noah4getpatients, ref int? QueryTotalNoOfPatients, bool searchSpecifiedColumns)
        {

            return null;
        }
        /// <summary>
        /// Takes the same nullable ref total as the patient queries, so the count can be read or
        /// updated while the query is built.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        DataTablesPostModel CreateQueryPostModel(NoahSystemCS_SharedLib.Noah4GetPatients noah4Getpatients, ref int? queryTotalNoOfPatients, bool searchSpecifiedColumns)
        {

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        NoahSystemCS_SharedLib.Noah4GetPatients GetJsonQueryPaged(NoahSystemCS_SharedLib.Noah4GetPatients noah4Getpatients)
        {

            return null;
        }
        #endregion
    }
}
