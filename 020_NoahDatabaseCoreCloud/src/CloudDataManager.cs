using AutoMapper;
using Noah.Cloud.App.ApiClient;
using Noah.Cloud.App.Public.Model;
using Noah.Cloud.App.Public.Model.AdvancedSearch;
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
using log4net;

namespace NoahDatabaseCoreCloud
{
    public partial class CloudDataManager
        : IDisposable
    {
        static readonly ILog log = LogManager.GetLogger(typeof(CloudDataManager));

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
            this.apiHostname = apiHostname;
            this.apiPort = apiPort;
            this.bpiToken = bpiToken;
            this.idpServerName = idpServerName;
            this.idpPortNo = idpPortNo;

            categoryLock = new object();
            activityLogLock = new object();
            genericPatientMetadataLock = new object();
            cache = new CacheManager();

            // The business partner token is the secret this client signs in with at the identity
            // provider; the tenant becomes known at ConnectAsync.
            client = new ApiClientWrapper(BuildUrl(apiHostname, apiPort, ""), true, BuildUrl(idpServerName, idpPortNo, "connect/token"), ApiClientId, bpiToken, ApiClientScope, tenantId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandlePreconditionFailedStatus(Exception e)
        {
            // 412: the copy the eTag came from is stale, so the cached actions of the patient are dropped.
            if (AggregateExFilter.NoahHttpExFilter(e) is Noah.Cloud.App.ApiClient.Exceptions.NoahHttpException httpEx && httpEx.StatusCode == System.Net.HttpStatusCode.PreconditionFailed)
            {
                log.Warn("Precondition failed, the cached copy was out of date: " + httpEx.Message);
                cache.CurrentPatientCache.Clear();
            }
        }

        #endregion
        #region internal methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task ExternalEventPostCreateAsync(ExternalEventRequest request)
        {
            await client.ExternalEventPostCreateAsync(request, Guid.NewGuid().ToString());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitializePatientCache(int patientID)
        {
            if (cache.CurrentPatientCache.CurrentPatientId == patientID)
            {
                return;
            }
            cache.CurrentPatientCache.Clear();
            cache.CurrentPatientCache.CurrentPatientId = patientID;
            cache.CurrentPatientCache.CurrentPatient = client.PatientsGetByLegacyIdAsync(patientID).Result;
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
            Guid patientGuid = await cache.PatientLegacyIds.GetGuidByLegacyIdAsync(patientId, client);
            await client.PatientsDeleteByLegacyIdAsync(patientId, Guid.NewGuid().ToString());

            cache.PatientLegacyIds.RemoveValuesByLegacyId(patientId);
            cache.DeletedPatients.InsertOrUpdate(patientId, patientGuid);
            cache.EventOriginCache.InsertOrUpdate(EventOriginsCacheKey.PatientDeleted, patientGuid);
            if (cache.CurrentPatientCache.CurrentPatientId == patientId)
            {
                cache.CurrentPatientCache.Clear();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.User> GetUserAsync(int id)
        {
            return ToUser(await cache.Users.GetSrcUserByLegacyIdAsync(id, mapper, client));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.User> GetUserAsync(Guid userGuid)
        {
            return ToUser(await cache.Users.GetSrcUserByGuidAsync(userGuid, mapper, client));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int> GetUserIDFromInitialsAsync(string initials)
        {
            UserAccount user = await cache.Users.GetSrcUserByInitialsAsync(initials, mapper, client);
            return user == null ? 0 : user.LegacyId;
        }

        /// <summary>
        /// Updates the references for the specified action.
        /// </summary>
        /// <param name="ActionID">The action identifier.</param>
        /// <param name="actionReferences">The references.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task PutActionReferencesAsync(int ActionID, int[] actionReferences)
        {
            Noah.Cloud.App.Public.Model.Action action = GetAction(ActionID, true);
            UpdateAction(ActionID, new UpdateActionLegacyRequest
            {
                ModuleId = action.ModuleId,
                DataTypeCode = action.DataTypeCode,
                DataFmtStd = action.DataFmtStd,
                Description = action.Description,
                PublicData = action.PublicData,
                PrivateData = action.PrivateData,
                References = actionReferences
            }, action.ETag, Guid.NewGuid());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        Noah.Cloud.App.Public.Model.Action CreateAction(CreateActionLegacyRequest createAction, Guid correlationId)
        {
            Noah.Cloud.App.Public.Model.Action action = client.ActionsPostCreateLegacyAsync(createAction, correlationId.ToString()).Result;
            Dump(action);
            cache.ActionLegacyIds.SetValues(action.Guid, action.LegacyId);
            cache.EventOriginCache.InsertOrUpdate(EventOriginsCacheKey.ActionCreated, action.Guid);
            return action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Dump(object o)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(o);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        Noah.Cloud.App.Public.Model.Action UpdateAction(int actionId, UpdateActionLegacyRequest updateAction, string eTag, Guid correlationId)
        {
            Noah.Cloud.App.Public.Model.Action action;
            try
            {
                action = client.ActionPutUpdateLegacyAsync(actionId, updateAction, eTag, correlationId.ToString()).Result;
            }
            catch (Exception e)
            {
                HandlePreconditionFailedStatus(e);
                throw;
            }
            Dump(action);
            cache.CurrentPatientCache.RemoveAction(actionId);
            cache.EventOriginCache.InsertOrUpdate(EventOriginsCacheKey.ActionUpdated, action.Guid);
            return action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        Noah.Cloud.App.Public.Model.Action GetAction(int actionId, bool disableCache = false)
        {
            Noah.Cloud.App.Public.Model.Action action = disableCache ? null : cache.CurrentPatientCache.GetActionByLegacyId(actionId);
            if (action == null)
            {
                action = client.ActionGetByLegacyActionIdAsync(actionId).Result;
                if (action != null && !disableCache)
                {
                    cache.CurrentPatientCache.AddAction(actionId, action);
                }
            }
            return action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        int[] GetActionReferences(int actionId, bool disableCache = false)
        {
            return GetAction(actionId, disableCache)?.References?.ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        Noah.Cloud.App.Public.Model.ActionPreview GetActionPreview(int actionId, bool disableCache = false)
        {
            ActionPreview preview = disableCache ? null : cache.CurrentPatientCache.GetActionPreviewByLegacyId(actionId);
            if (preview == null)
            {
                preview = client.ActionPreviewGetByLegacyIdAsync(actionId).Result;
                if (preview != null && !disableCache)
                {
                    cache.CurrentPatientCache.AddActionPreview(actionId, preview);
                }
            }
            return preview;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        List<Noah.Cloud.App.Public.Model.Action> GetActionsForSession(int sessionId, bool disableCache = false)
        {
            var actions = new List<Noah.Cloud.App.Public.Model.Action>();
            PagedCollectionOfAction page;
            do
            {
                page = client.ActionsForSessionByLegacySessionIdGetPagedAsync(sessionId, actions.Count, defaultFetchPerCall).Result;
                actions.AddRange(page.Items);
            }
            while (page.Items.Count == defaultFetchPerCall);

            if (!disableCache)
            {
                foreach (var action in actions)
                {
                    cache.CurrentPatientCache.AddAction(action.LegacyId, action);
                }
            }
            return actions;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int[]> GetActionReferencesAsync(int actionId, bool disableCache = false)
        {
            return await Task.Run(() => GetActionReferences(actionId, disableCache));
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
            if (cache.DeletedPatients.Get(patientID) != null)
            {
                return false;
            }
            return await client.PatientsGetByLegacyIdAsync(patientID) != null;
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
            PatientSetup setup = await client.PatientSetupsGetByLegacyIdAndModuleIdAsync(patientID, lModuleID);
            return setup?.Data;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task PutPatientSetupAsync(int patientID, int lModuleID, byte[] SetupData)
        {
            string correlationId = Guid.NewGuid().ToString();
            if (await client.PatientSetupsGetByLegacyIdAndModuleIdAsync(patientID, lModuleID) != null)
            {
                await client.PatientSetupsPutUpdateLegacyAsync(patientID, lModuleID, new UpdatePatientSetupLegacyRequest { Data = SetupData }, correlationId);
            }
            else
            {
                await client.PatientSetupsPostCreateLegacyAsync(patientID, new CreatePatientSetupLegacyRequest { ModuleId = lModuleID, Data = SetupData }, correlationId);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<bool> DoesUserExistsAsync(int lUserID)
        {
            return await cache.Users.GetSrcUserByLegacyIdAsync(lUserID, mapper, client) != null;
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
            return ToSession(await client.PatientSessionsGetByLegacySessionIdOnlyAsync(sessionID));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Session> GetSessionAsync(Guid sessionGuid)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Session[]> GetSessionsForPatientAsync(int patientID)
        {
            return (await GetCloudSessionsForPatientAsync(patientID)).Select(ToSession).ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahSystemCS_SharedLib.Noah4Session[]> GetNoah4SessionsForPatientAsync(int patientId)
        {
            return (await GetCloudSessionsForPatientAsync(patientId)).Select(s => new Noah4Session { ID = s.LegacyId, PatientID = s.PatientLegacyId, CreateDate = s.CreateDate }).ToArray();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int> PutSessionAsync(int SessionID, int PatientID, DateTime CreateDate)
        {
            return await InternalPutSessionAsync(SessionID, PatientID, CreateDate);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<int> InternalPutSessionAsync(int sessionid, int patientId, DateTime CreateDate)
        {
            // A session that exists already is kept as it is; a new one keeps the id it was given.
            if (sessionid > 0 && await DoesSessionExistsAsync(sessionid))
            {
                return sessionid;
            }
            Noah.Cloud.App.Public.Model.Session session = await client.PatientSessionsLegacyPostCreateAsync(patientId, new CreateSessionLegacyRequest { LegacyId = sessionid > 0 ? (int?)sessionid : null, CreateDate = CreateDate }, Guid.NewGuid().ToString());
            cache.SessionLegacyIds.SetValues(session.Guid, session.LegacyId);
            cache.EventOriginCache.InsertOrUpdate(EventOriginsCacheKey.SessionCreated, session.Guid);
            return session.LegacyId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<bool> DoesActionExistsAsync(int lActionID)
        {
            return await client.ActionGetByLegacyActionIdAsync(lActionID) != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<bool> DoesSessionExistsAsync(int lSessionID)
        {
            return await client.PatientSessionsGetByLegacySessionIdOnlyAsync(lSessionID) != null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Action[]> GetActionsForSessionAsync(int sessionID)
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void GetActionData(int lActionID, out byte[] publicData, out byte[] privateData)
        {
            Noah.Cloud.App.Public.Model.Action action = GetAction(lActionID);
            publicData = action?.PublicData;
            privateData = action?.PrivateData;
        }

        /// <summary>
        /// Retrieves a fast view from the cloud database
        /// </summary>
        /// <param name="actionID">The ID of the action to which the fast view is attached.</param>
        /// <returns>A <see cref="Task"/> object representing the asynchronous operation.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<NoahDataObjects.FastView> RetrieveFastViewAsync(int actionID)
        {
            ActionPreview preview = await Task.Run(() => GetActionPreview(actionID));
            if (preview == null)
            {
                return null;
            }
            return new NoahDataObjects.FastView
            {
                CreateDate = preview.CreateDate,
                LastModifiedDate = preview.LastModifiedDate,
                Data = preview.Data,
                Format = (NoahDataObjects.FastView.DataFormat)preview.Format,
                Version = preview.Version
            };
        }

        /// <summary>
        /// Removes a fast view from the cloud database
        /// </summary>
        /// <param name="actionID">The ID of the action to which the fast view is attached.</param>
        /// <returns>A <see cref="Task"/> object representing the asynchronous operation.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task RemoveFastViewAsync(int actionID)
        {
            await client.ActionPreviewDeleteByLegacyIdAsync(actionID, Guid.NewGuid().ToString());
            cache.CurrentPatientCache.RemoveActionPreview(actionID);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void GetFastView(int lActionID, out NoahDataObjects.FastView fastView)
        {
            fastView = RetrieveFastViewAsync(lActionID).Result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeleteFastViewAsync(int lActionID)
        {
            await RemoveFastViewAsync(lActionID);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<bool> GetFastViewsEnabledAsync()
        {
            return await cache.FastViewsEnabled.GetAsync(this);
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
            await client.PatientSetupsDeleteByLegacyIdAndModuleIdAsync(patientID, lModuleID, Guid.NewGuid().ToString());
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeleteSessionAsync(int lSessionID)
        {
            await client.PatientSessionsDeleteByLegacyIdAsync(lSessionID, Guid.NewGuid().ToString());
            cache.SessionLegacyIds.RemoveValuesByLegacyId(lSessionID);
            cache.CurrentPatientCache.RemoveSession(lSessionID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeleteActionAsync(int lActionID)
        {
            await client.ActionDeleteByLegacyIdAsync(lActionID, Guid.NewGuid().ToString());
            cache.ActionLegacyIds.RemoveValuesByLegacyId(lActionID);
            cache.CurrentPatientCache.RemoveAction(lActionID);
            cache.CurrentPatientCache.RemoveActionPreview(lActionID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeleteActionReferencesAsync(int lActionID)
        {
            await PutActionReferencesAsync(lActionID, new int[0]);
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
            PagedCollectionOfActionPreviewInfo infos = await client.ActionPreviewInfosGetPagedAsync(actionIds, 0, actionIds.Length);
            return infos.Items.Select(i => i.LegacyId).ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int[]> GetUnboundActionIDsAsync(System.DateTime startdate, System.DateTime enddate)
        {
            var ids = new List<int>();
            int skip = 0;
            PagedCollectionOfUnBoundAction page;
            do
            {
                page = await client.UnBoundActionsGetPagedAsync(skip, defaultFetchPerCall);
                ids.AddRange(page.Items.Where(a => a.ActionDate >= startdate && a.ActionDate <= enddate).Select(a => a.LegacyId));
                skip += page.Items.Count;
            }
            while (page.Items.Count == defaultFetchPerCall);
            return ids.ToArray();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<bool> DoesUnBoundActionExistsAsync(int lActionID)
        {
            return await client.UnBoundActionGetByLegacyIdOnlyAsync(lActionID) != null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void GetUnBoundActionData(int actionID, out byte[] publicData, out byte[] privateData)
        {
            Noah.Cloud.App.Public.Model.UnBoundAction action = client.UnBoundActionGetByLegacyIdOnlyAsync(actionID).Result;
            publicData = action?.PublicData;
            privateData = action?.PrivateData;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.UnBoundAction> GetUnboundActionAsync(int id)
        {
            Noah.Cloud.App.Public.Model.UnBoundAction action = await client.UnBoundActionGetByLegacyIdOnlyAsync(id);
            return action == null ? null : new NoahDataObjects.UnBoundAction { ActionID = action.LegacyId };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeleteUnBoundActionAsync(int lActionID)
        {
            await client.UnBoundActionsDeleteByLegacyIdAsync(lActionID, Guid.NewGuid().ToString());
        }
        /// <summary>
        /// The action is passed by ref, so changes made here reach the caller's variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void PutUnBoundAction(ref NoahDataObjects.UnBoundAction action, byte[] publicData, byte[] privateData)
        {
            PutUnBoundAction1(ref action, publicData, privateData, false, null);
        }

        /// <summary>
        /// Like PutUnBoundAction, but it also takes the reference list and a flag saying whether to
        /// change it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void PutUnBoundAction1(ref NoahDataObjects.UnBoundAction action, byte[] publicData, byte[] privateData, bool modifyActionRefs, int[] actionReferenceIds)
        {
            string correlationId = Guid.NewGuid().ToString();
            Noah.Cloud.App.Public.Model.UnBoundAction existing = action.ActionID > 0 ? client.UnBoundActionGetByLegacyIdOnlyAsync(action.ActionID).Result : null;
            Noah.Cloud.App.Public.Model.UnBoundAction stored;
            if (existing != null)
            {
                stored = client.UnBoundActionPutUpdateLegacyAsync(action.ActionID, new UpdateUnBoundActionLegacyRequest
                {
                    Description = existing.Description,
                    PublicData = publicData,
                    PrivateData = privateData,
                    References = modifyActionRefs ? actionReferenceIds : existing.References
                }, correlationId).Result;
            }
            else
            {
                stored = client.UnBoundActionsPostCreateLegacyAsync(new CreateUnBoundActionLegacyRequest
                {
                    LegacyId = action.ActionID > 0 ? (int?)action.ActionID : null,
                    ActionDate = DateTime.Now,
                    PublicData = publicData,
                    PrivateData = privateData,
                    References = modifyActionRefs ? actionReferenceIds : null
                }, correlationId).Result;
            }
            action.ActionID = stored.LegacyId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeleteUnBoundActionReferencesAsync(int lActionID)
        {
            await PutUnBoundActionReferencesAsync(lActionID, new int[0]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task PutUnBoundActionReferencesAsync(int actionId, int[] actionReferences)
        {
            Noah.Cloud.App.Public.Model.UnBoundAction action = await client.UnBoundActionGetByLegacyIdOnlyAsync(actionId);
            await client.UnBoundActionPutUpdateLegacyAsync(actionId, new UpdateUnBoundActionLegacyRequest
            {
                Description = action.Description,
                PublicData = action.PublicData,
                PrivateData = action.PrivateData,
                References = actionReferences
            }, Guid.NewGuid().ToString());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int[]> GetUnBoundActionReferencesAsync(int lActionID)
        {
            return (await client.UnBoundActionGetByLegacyIdOnlyAsync(lActionID))?.References?.ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeletePatientIdentificationAsync(int patientID, int manufactureID, string identification)
        {
            await client.PatientIdentificationsDeleteByLegacyIdAndManufacturerCodeAsync(patientID, manufactureID, identification, Guid.NewGuid().ToString());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int[]> GetPatientFromIdentificationAsync(string identification, int manufactureID)
        {
            PagedCollectionOfPatient patients = await client.PatientsGetListByManufacturerCodeAndIdentificationAsync(manufactureID, identification, 0, defaultFetchPerCall);
            return patients.Items.Select(p => p.LegacyId).ToArray();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task PutPatientIdentificationAsync(int patientID, int manufactureID, string identification)
        {
            Guid patientGuid = await cache.PatientLegacyIds.GetGuidByLegacyIdAsync(patientID, client);
            await client.PatientIdentificationsPostCreateAsync(patientGuid, new CreatePatientIdentificationRequest { ManufacturerCode = manufactureID, Identification = identification }, Guid.NewGuid().ToString());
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
            UserAccount[] users = await cache.Users.GetSrcUsersAsync(mapper, client);
            Noah4User[] noah4Users = users.Select(ToNoah4User).ToArray();
            if (getImportedValues)
            {
                for (int i = 0; i < noah4Users.Length; i++)
                {
                    GetImportedValuesForNoah4User(ref noah4Users[i]);
                }
            }
            return noah4Users;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahSystemCS_SharedLib.Noah4User> GetNoah4UserAsync(int userId, bool getImportedValues = false)
        {
            UserAccount user = await cache.Users.GetSrcUserByLegacyIdAsync(userId, mapper, client);
            if (user == null)
            {
                return null;
            }
            Noah4User noah4User = ToNoah4User(user);
            if (getImportedValues)
            {
                GetImportedValuesForNoah4User(ref noah4User);
            }
            return noah4User;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void UploadUserMetaData(NoahSystemCS_SharedLib.Noah4User u, UserAccount srcUser)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int> PutUserAsync(NoahSystemCS_SharedLib.Noah4User u)
        {
            string correlationId = Guid.NewGuid().ToString();
            UserAccount existing = u.ID > 0 ? await cache.Users.GetSrcUserByLegacyIdAsync(u.ID, mapper, client) : null;
            UserAccount stored;
            if (existing != null)
            {
                stored = await client.UserAccountPutUpdateAsync(existing.Guid, new UpdateUserAccountRequest { Initials = u.Initials, FirstName = u.Name, LastName = existing.LastName, NoahRoleId = existing.NoahRoleId }, correlationId);
            }
            else
            {
                stored = await client.UserAccountPostCreateAsync(new CreateUserAccountRequest { UserName = u.UserName, Initials = u.Initials, FirstName = u.Name }, correlationId);
            }
            cache.Users.SetValues(stored);
            return stored.LegacyId;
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
            UserRole role = await client.UserUserRoleGetByLegacyIdAsync(userId);
            return role == null ? null : new Noah4UserRole { ID = role.LegacyId, RoleGUID = role.Guid, Name = role.Name, Rights = (int)role.NoahRoleId };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int[]> GetNoah4PatientIdsByFirstLastNameAsync(string firstName, string lastName)
        {
            return (await GetNoah4PatientsByFirstLastNameAsync(firstName, lastName)).Select(p => p.ID).ToArray();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        async Task<NoahSystemCS_SharedLib.Noah4Patient[]> GetNoah4PatientsByFirstLastNameAsync(string firstName, string lastName)
        {
            PagedCollectionOfPatient patients = await client.PatientsPostAdvancedSearchPagedAsync(0, defaultFetchPerCall, new AdvancedSearchInput { FirstName = firstName, LastName = lastName }, Guid.NewGuid().ToString());
            return patients.Items.Select(ToNoah4Patient).ToArray();
        }

        /// <summary>
        /// In this body the result is -1, not 0, so callers should compare against -1 when checking
        /// for no match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int> GetPatientIDFromPatientNoAsync(string patientno)
        {
            PagedCollectionOfPatient patients = await client.PatientsPostAdvancedSearchPagedAsync(0, 1, new AdvancedSearchInput { PatientNo = patientno }, Guid.NewGuid().ToString());
            return patients.Items.Count == 0 ? -1 : patients.Items.First().LegacyId;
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

        #region connection and conversions

        /// <summary>
        /// The client id and scope this library signs in with at the identity provider.
        /// </summary>
        const string ApiClientId = "NoahDatabaseCoreCloud";
        const string ApiClientScope = "noah.cloud.app.api";

        /// <summary>
        /// The host may carry its scheme ("http://127.0.0.1"); without one it is https.
        /// </summary>
        static string BuildUrl(string host, int port, string path)
        {
            string scheme = host.Contains("://") ? "" : "https://";
            return $"{scheme}{host}:{port}/{path}";
        }

        /// <summary>
        /// Signs in and reads the user the client acts for; from then on the manager is
        /// authenticated and knows its tenant.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task ConnectAsync()
        {
            UserAccount self = await client.UserAccountsGetSelfAsync();
            currentUserId = self.LegacyId;
            tenantId = self.TenantId;
            cache.Users.SetValues(self);
            authenticated = true;
        }

        internal bool Authenticated => authenticated;

        internal int CurrentUserId => currentUserId;

        internal Guid TenantId => tenantId;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<bool> IsFastViewEnabledAsync(int fastViewTypeId)
        {
            FastViewConfiguration configuration = await client.FastViewConfigurationGetByTypeIdAsync(fastViewTypeId);
            return configuration != null && configuration.Enabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        async Task<List<Noah.Cloud.App.Public.Model.Session>> GetCloudSessionsForPatientAsync(int patientId)
        {
            var sessions = new List<Noah.Cloud.App.Public.Model.Session>();
            PagedCollectionOfSession page;
            do
            {
                page = await client.PatientSessionsLegacyGetPagedAsync(patientId, sessions.Count, defaultFetchPerCall);
                sessions.AddRange(page.Items);
            }
            while (page.Items.Count == defaultFetchPerCall);
            return sessions;
        }

        static NoahDataObjects.Session ToSession(Noah.Cloud.App.Public.Model.Session session)
        {
            return session == null ? null : new NoahDataObjects.Session { m_intN_SessionID = session.LegacyId, m_intN_PatientID = session.PatientLegacyId };
        }

        static NoahDataObjects.User ToUser(UserAccount user)
        {
            return user == null ? null : new NoahDataObjects.User { UserId = user.LegacyId, IsAdmin = user.NoahRoleId == NoahRoleId.Administrator ? 1 : 0 };
        }

        static Noah4User ToNoah4User(UserAccount user)
        {
            return new Noah4User
            {
                ID = user.LegacyId,
                UserGUID = user.Guid,
                Initials = user.Initials,
                Name = user.FirstName,
                UserName = user.UserName,
                UserActive = user.Active,
                Rights = (int)user.NoahRoleId
            };
        }

        static Noah4Patient ToNoah4Patient(Noah.Cloud.App.Public.Model.Patient patient)
        {
            return new Noah4Patient
            {
                ID = patient.LegacyId,
                PatientGUID = patient.Guid,
                PatientNo = patient.PatientNo,
                FirstName = patient.FirstName,
                LastName = patient.LastName,
                Gender = (short)patient.Gender,
                BirthDate = patient.DateOfBirth ?? DateTime.MinValue,
                CreateDate = patient.CreateDate,
                ActivePatient = (short)(patient.Active ? 1 : 0)
            };
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Dispose of any database connections and release memory.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            // Finalization is suppressed after disposing, as the standard dispose pattern
            // requires.
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Subclasses override this to release resources; this base version only logs.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // do nothing for now.
            log.Debug("called with disposing parameter: " + disposing);
        }

        #endregion
    }
}
