/*
 * Serves a data interface over the cloud API. Patients, sessions, actions and their previews,
 * setups, users, roles, preferences, settings and configuration records are read and written
 * through one ApiClientWrapper, and each cloud model is converted to the data object the callers
 * use. Most calls address an item by its legacy integer id, and the CacheManager's id maps supply
 * or record the Guid when a call needs one. The current patient's actions and previews are cached
 * and dropped after every write or deletion of them, so the next read fetches a fresh copy and
 * eTag. Paged reads loop with defaultFetchPerCall until a short page arrives; many methods block
 * on .Result, and Task.Run wrappers give them async forms. ConnectAsync must run before calls that
 * need the signed-in user or tenant, and InvalidateAuthentication clears the caches and the
 * signed-in flag.
 */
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
        /// <summary>
        /// One logger shared by every instance; Dump writes to it only when debug logging is on.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(typeof(CloudDataManager));

        /// <summary>
        /// EnsureEventSubscrSetUpAsync matches this name exactly to find the client's event
        /// subscription, and gives it to the subscription it creates.
        /// </summary>
        string defaultEventSubscrName = "DefaultEventSubscrName";

        /// <summary>
        /// Page size of every paged read. A loop asks for pages of this size, using the count it
        /// already holds as the offset, until a page comes back shorter. A read made with a single
        /// call returns at most this many items.
        /// </summary>
        int defaultFetchPerCall = 4800;

        string apiHostname;

        int apiPort;

        /// <summary>
        /// Every cloud call in this class goes through this one connection. The constructor builds
        /// it from the API base URL and the identity provider's token endpoint.
        /// </summary>
        ApiClientWrapper client;

        /// <summary>
        /// Set by ConnectAsync from the signed-in user account; TenantId and CheckLogin read it.
        /// </summary>
        Guid tenantId;

        string bpiToken;

        string idpServerName;

        int idpPortNo;

        /// <summary>
        /// Passed to each lookup made through the user cache.
        /// </summary>
        IMapper mapper;

        /// <summary>
        /// Holds the legacy id to Guid maps, the users, the patients deleted here, the event
        /// origins, and the current patient's actions and previews. InvalidateAuthentication clears
        /// all of it.
        /// </summary>
        CacheManager cache;

        /// <summary>
        /// True only after ConnectAsync has finished every step. CheckLogin throws while it is
        /// false, and InvalidateAuthentication sets it back to false.
        /// </summary>
        bool authenticated;

        object categoryLock;

        object activityLogLock;

        object genericPatientMetadataLock;

        /// <summary>
        /// Legacy id of the signed-in user, set by ConnectAsync. CheckLogin reads this user.
        /// </summary>
        int currentUserId;

        bool disposed = false;

        string legacyPatientIdInternalCloudColumn;

        string activeInternalCloudColumn;

        string mergedPatientInternalCloudColumn;

        /// <summary>
        /// Patient columns searched when the query names none; CreateQueryPostModel sends them as
        /// they stand.
        /// </summary>
        readonly string[] searchColumns;

        /// <summary>
        /// Maps the patient column names of the data objects to the cloud's column names.
        /// CreateQueryPostModel passes any name not found here to the search unchanged.
        /// </summary>
        readonly SortedDictionary<string, string> patientsColumnsMap;

        #region Constructor / Initializers

        /// <summary>
        /// Stores the endpoints and builds the client; nothing is sent to the cloud until
        /// ConnectAsync. The API URL has an empty path, so it ends with a slash after the port.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CloudDataManager(string apiHostname, int apiPort, string bpiToken, string idpServerName, int idpPortNo)
        {
            this.apiHostname = apiHostname;
            this.apiPort = apiPort;
            this.bpiToken = bpiToken;
            this.idpServerName = idpServerName;
            this.idpPortNo = idpPortNo;

            searchColumns = new[] { "PatientNo", "FirstName", "LastName" };
            patientsColumnsMap = new SortedDictionary<string, string>
            {
                [NoahDataObjects.Patient.colUSER_DEFINED_ID] = "PatientNo",
                [NoahDataObjects.Patient.colFIRST_NAME] = "FirstName",
                [NoahDataObjects.Patient.colLAST_NAME] = "LastName"
            };

            categoryLock = new object();
            activityLogLock = new object();
            genericPatientMetadataLock = new object();
            cache = new CacheManager();

            // The business partner token is the secret this client signs in with at the identity
            // provider; the tenant becomes known at ConnectAsync.
            client = new ApiClientWrapper(BuildUrl(apiHostname, apiPort, ""), true, BuildUrl(idpServerName, idpPortNo, "connect/token"), ApiClientId, bpiToken, ApiClientScope, tenantId);
        }

        /// <summary>
        /// UpdateAction calls this with the exception it caught and rethrows afterwards either way.
        /// Any status other than 412 leaves the cache as it is. The filter looks through the
        /// exception first, because blocking on .Result wraps failures in an AggregateException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandlePreconditionFailedStatus(Exception e)
        {
            // 412: the copy the eTag came from is stale, so the cached actions of the patient are dropped.
            if (AggregateExFilter.NoahHttpExFilter(e) is Noah.Cloud.App.ApiClient.Exceptions.NoahHttpException httpEx && httpEx.StatusCode == System.Net.HttpStatusCode.PreconditionFailed)
            {
                log.Warn("Precondition failed, the cached copy was out of date: " + httpEx.Message);
                // The whole current patient cache is cleared, not only the failed action, so every
                // cached action and preview is fetched again.
                cache.CurrentPatientCache.Clear();
            }
        }

        #endregion
        #region internal methods

        /// <summary>
        /// Posts the external event as given, with a fresh correlation id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task ExternalEventPostCreateAsync(ExternalEventRequest request)
        {
            await client.ExternalEventPostCreateAsync(request, Guid.NewGuid().ToString());
        }
        /// <summary>
        /// Makes patientID the cache's current patient. For the id it already holds nothing
        /// changes. For any other id, the previous patient's cached actions and previews are
        /// cleared before the new patient is read, blocking on the call.
        /// </summary>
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

        /// <summary>
        /// A patient deleted through this manager answers null from the deleted patients cache,
        /// with no call. Any other id is read from the cloud and converted, and the result is null
        /// when the cloud returns none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Patient> GetPatientAsync(int patientID)
        {
            if (cache.DeletedPatients.Get(patientID) != null)
            {
                return null;
            }
            return ToPatient(await client.PatientsGetByLegacyIdAsync(patientID));
        }

        /// <summary>
        /// Reads by Guid without looking at the deleted patients cache.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Patient> GetPatientAsync(Guid patientguid)
        {
            return ToPatient(await client.PatientsGetByIdAsync(patientguid));
        }

        /// <summary>
        /// Deletes the patient in the cloud first, then updates the caches. A failed deletion
        /// throws before any cache is touched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeletePatientAsync(int patientId)
        {
            // The Guid is resolved before the deletion because the legacy id mapping is removed
            // below, and the Guid is what the deleted patients and event origin caches store.
            Guid patientGuid = await cache.PatientLegacyIds.GetGuidByLegacyIdAsync(patientId, client);
            await client.PatientsDeleteByLegacyIdAsync(patientId, Guid.NewGuid().ToString());

            cache.PatientLegacyIds.RemoveValuesByLegacyId(patientId);
            cache.DeletedPatients.InsertOrUpdate(patientId, patientGuid);
            cache.EventOriginCache.InsertOrUpdate(EventOriginsCacheKey.PatientDeleted, patientGuid);
            // Cached actions and previews are dropped only when the deleted patient is the current
            // one.
            if (cache.CurrentPatientCache.CurrentPatientId == patientId)
            {
                cache.CurrentPatientCache.Clear();
            }
        }

        /// <summary>
        /// Users are read through the user cache, which is given the mapper and client to fetch
        /// with. ToUser turns a null account into null.
        /// </summary>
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
        /// <summary>
        /// Returns 0 when no user has these initials, otherwise the user's legacy id.
        /// </summary>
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
            // The action is read past the cache so that its eTag is the current one. Every stored
            // field is written back unchanged and only the references are replaced. UpdateAction
            // blocks on the call, so the returned task is already complete.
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

        /// <summary>
        /// Blocks on the create call and logs the result at debug level. It records the new
        /// action's Guid and legacy id in the action id map and notes the creation in the event
        /// origin cache.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        Noah.Cloud.App.Public.Model.Action CreateAction(CreateActionLegacyRequest createAction, Guid correlationId)
        {
            Noah.Cloud.App.Public.Model.Action action = client.ActionsPostCreateLegacyAsync(createAction, correlationId.ToString()).Result;
            Dump(action);
            cache.ActionLegacyIds.SetValues(action.Guid, action.LegacyId);
            cache.EventOriginCache.InsertOrUpdate(EventOriginsCacheKey.ActionCreated, action.Guid);
            return action;
        }

        /// <summary>
        /// Passes the object to the logger only when debug logging is enabled, so building the
        /// message costs nothing otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Dump(object o)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(o);
            }
        }
        /// <summary>
        /// Writes with the eTag the caller read. On failure, HandlePreconditionFailedStatus looks
        /// at the exception, and the bare throw rethrows it with its stack. On success the cached
        /// copy is dropped, so the next GetAction reads the new version and its eTag.
        /// </summary>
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

        /// <summary>
        /// With disableCache set, the cache is neither read nor filled; writers use this to get a
        /// current eTag. Otherwise a cached action is returned without a call, and a fetched one is
        /// cached under the requested id. A null result is not cached, so a missing action is asked
        /// for again on every call.
        /// </summary>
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

        /// <summary>
        /// Null when the action does not exist or has no references; otherwise a new array of the
        /// referenced action ids.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        int[] GetActionReferences(int actionId, bool disableCache = false)
        {
            return GetAction(actionId, disableCache)?.References?.ToArray();
        }

        /// <summary>
        /// Follows the same rules as GetAction: bypass both reading and filling the cache with
        /// disableCache, never cache a null preview, and cache a fetched preview under the
        /// requested id.
        /// </summary>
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


        /// <summary>
        /// Pages are read until one is shorter than defaultFetchPerCall. For example, 9,700 actions
        /// take pages of 4,800, 4,800 and 100, while exactly 9,600 take a fourth, empty page.
        /// Actions are cached under their own legacy ids only after the last page has arrived.
        /// </summary>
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


        /// <summary>
        /// Task.Run moves the blocking GetActionReferences onto a pool thread, so the awaiting
        /// caller's thread is not held while it waits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int[]> GetActionReferencesAsync(int actionId, bool disableCache = false)
        {
            return await Task.Run(() => GetActionReferences(actionId, disableCache));
        }

        /// <summary>
        /// Reads through the cache like GetAction, blocking on a pool thread; the Guid overload
        /// below asks the cloud every time and caches nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Action> GetActionAsync(int id)
        {
            return ToAction(await Task.Run(() => GetAction(id)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Action> GetActionAsync(Guid actionGuid)
        {
            return ToAction(await client.ApiClient.ActionGetByIdOnlyAsync(actionGuid));
        }
        /// <summary>
        /// Returns false without a call for a patient deleted through this manager; otherwise true
        /// when the cloud returns the patient.
        /// </summary>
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
            // The setups of all patients for the modules of the module's group (the company's modules).
            var all = new List<PatientSetup>();
            PagedCollectionOfPatientSetup page;
            do
            {
                page = client.PatientSetupsByModuleGroupGetPagedAsync(moduleId, all.Count, defaultFetchPerCall).Result;
                all.AddRange(page.Items);
            }
            while (page.Items.Count == defaultFetchPerCall);
            // The three outputs are parallel: index i in each belongs to the same setup, in the
            // order the pages delivered them. When no setups exist, all three are empty, not null.
            patientIds = all.Select(x => x.PatientLegacyId).ToArray();
            moduleIds = all.Select(x => x.ModuleId).ToArray();
            setups = all.Select(x => x.Data).ToList();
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
            // A module id of 0 or less asks for the setups of every module of the patient.
            var all = new List<PatientSetup>();
            if (moduleId > 0)
            {
                // When this patient has no setup for the module, both outputs stay empty rather
                // than null.
                PatientSetup setup = client.PatientSetupsGetByLegacyIdAndModuleIdAsync(patientId, moduleId).Result;
                if (setup != null)
                {
                    all.Add(setup);
                }
            }
            else
            {
                PagedCollectionOfPatientSetup page;
                do
                {
                    page = client.PatientSetupsLegacyGetPagedAsync(patientId, all.Count, defaultFetchPerCall).Result;
                    all.AddRange(page.Items);
                }
                while (page.Items.Count == defaultFetchPerCall);
            }
            moduleIds = all.Select(x => x.ModuleId).ToArray();
            setups = all.Select(x => x.Data).ToList();
        }
        /// <summary>
        /// Null when the patient has no setup stored for the module.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<byte[]> GetPatientSetupAsync(int patientID, int lModuleID)
        {
            PatientSetup setup = await client.PatientSetupsGetByLegacyIdAndModuleIdAsync(patientID, lModuleID);
            return setup?.Data;
        }
        /// <summary>
        /// Reads first to choose between update and create; both paths use the same correlation id.
        /// </summary>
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

        /// <summary>
        /// User setups are stored in user metadata under UserSetupsContext. Each is named by the
        /// module id as text (module 12 is named "12") and holds the bytes as base64. The result is
        /// null when none is stored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<byte[]> GetUserSetupAsync(int lUserID, int lModuleID)
        {
            UserMetadata setup = await client.UserMetadatasLegacyGetByContextAndNameAsync(lUserID, UserSetupsContext, lModuleID.ToString());
            return setup == null ? null : Convert.FromBase64String(setup.Value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task PutUserSetupAsync(int userID, int moduleID, byte[] setupData)
        {
            string correlationId = Guid.NewGuid().ToString();
            // A null setup is stored as an empty byte array, so GetUserSetupAsync later returns an
            // empty array for it rather than null.
            string value = Convert.ToBase64String(setupData ?? new byte[0]);
            UserMetadata existing = await client.UserMetadatasLegacyGetByContextAndNameAsync(userID, UserSetupsContext, moduleID.ToString());
            // An existing entry carries the user Guid and entry id needed to update it. A new
            // entry needs the user's Guid, which comes from the user cache.
            if (existing != null)
            {
                await client.UserMetadataPutUpdateAsync(existing.UserGuid, existing.Id, new UpdateUserMetadataRequest { Value = value }, correlationId);
            }
            else
            {
                UserAccount user = await cache.Users.GetSrcUserByLegacyIdAsync(userID, mapper, client);
                // An unknown user id ends in the no-access-rights error instead of a create.
                if (user == null)
                {
                    throw new interop.NoahErrorDef.NoahException(interop.NoahErrorDef.ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_USER);
                }
                await client.UserMetadataPostCreateAsync(user.Guid, new CreateUserMetadataRequest { Context = UserSetupsContext, Name = moduleID.ToString(), Value = value }, correlationId);
            }
        }
        /// <summary>
        /// Null when the cloud has no session with this legacy id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Session> GetSessionAsync(int sessionID)
        {
            return ToSession(await client.PatientSessionsGetByLegacySessionIdOnlyAsync(sessionID));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Session> GetSessionAsync(Guid sessionGuid)
        {
            return ToSession(await client.ApiClient.PatientSessionsGetByIdOnlyAsync(sessionGuid));
        }

        /// <summary>
        /// Every session of the patient, read page by page and converted in page order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Session[]> GetSessionsForPatientAsync(int patientID)
        {
            return (await GetCloudSessionsForPatientAsync(patientID)).Select(ToSession).ToArray();
        }

        /// <summary>
        /// Only the legacy ids of the session and patient and the create date are carried over.
        /// </summary>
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
            // A legacy id of 0 or less is sent as null and the cloud assigns one: putting session
            // 0 returns the new session's id. The new Guid and legacy id are recorded in the
            // session id map, and the creation is noted in the event origin cache.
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
        /// <summary>
        /// Reading through GetActionsForSession also caches every action of the session.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Action[]> GetActionsForSessionAsync(int sessionID)
        {
            return (await Task.Run(() => GetActionsForSession(sessionID))).Select(ToAction).ToArray();
        }
        /// <summary>
        /// Answered from the cache when the action is there. Both outputs are null when the action
        /// does not exist.
        /// </summary>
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
            // Reads through the cache like GetAction and returns null when the action has no
            // preview. The cloud's integer format is cast to the FastView enum, and the dates,
            // data and version are copied.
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
            // The cloud deletion runs first; the cached preview is dropped afterwards, so a later
            // read asks the cloud again.
            await client.ActionPreviewDeleteByLegacyIdAsync(actionID, Guid.NewGuid().ToString());
            cache.CurrentPatientCache.RemoveActionPreview(actionID);
        }
        /// <summary>
        /// Blocks on the async retrieval and hands its result out, null when there is no preview.
        /// </summary>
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
        /// <summary>
        /// Answered by the FastViewsEnabled cache, which is given this manager to ask through.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<bool> GetFastViewsEnabledAsync()
        {
            return await cache.FastViewsEnabled.GetAsync(this);
        }

        /// <summary>
        /// Creates or updates an action and, when asked, its preview, blocking on each call. An
        /// ActionID above 0 that the cloud knows is updated with a freshly read eTag. Any other id
        /// creates an action, keeping an id above 0 or letting the cloud assign one. The stored id,
        /// Guid and last modified date are written back into refAction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void PutAction(ref NoahDataObjects.Action refAction, byte[] publicData, byte[] privateData, bool modifyFastView, NoahDataObjects.FastView fastView, bool modifyActionRefs, int[] actionReferenceIds)
        {
            Guid correlationId = Guid.NewGuid();
            Noah.Cloud.App.Public.Model.Action existing = refAction.ActionID > 0 ? GetAction(refAction.ActionID, true) : null;
            Noah.Cloud.App.Public.Model.Action stored;
            if (existing != null)
            {
                // The update sends no session id and no action date. The references stay as stored
                // unless modifyActionRefs is set, in which case actionReferenceIds replaces them.
                stored = UpdateAction(refAction.ActionID, new UpdateActionLegacyRequest
                {
                    ModuleId = refAction.ModuleID,
                    DataTypeCode = refAction.DataType,
                    DataFmtStd = refAction.DataFmtStd,
                    Description = refAction.Description,
                    PublicData = publicData,
                    PrivateData = privateData,
                    References = modifyActionRefs ? actionReferenceIds : existing.References
                }, existing.ETag, correlationId);
            }
            else
            {
                // An unset ActionDate (DateTime.MinValue) becomes the local time now. Without
                // modifyActionRefs the new action has no references.
                stored = CreateAction(new CreateActionLegacyRequest
                {
                    LegacyId = refAction.ActionID > 0 ? (int?)refAction.ActionID : null,
                    SessionLegacyId = refAction.SessionID,
                    ModuleId = refAction.ModuleID,
                    DataTypeCode = refAction.DataType,
                    DataFmtStd = refAction.DataFmtStd,
                    Description = refAction.Description,
                    ActionDate = refAction.ActionDate == DateTime.MinValue ? DateTime.Now : refAction.ActionDate,
                    PublicData = publicData,
                    PrivateData = privateData,
                    References = modifyActionRefs ? actionReferenceIds : null
                }, correlationId);
            }
            refAction.ActionID = stored.LegacyId;
            refAction.ActionGuid = stored.Guid;
            refAction.LastModifiedDate = stored.LastModifiedDate;

            // With modifyFastView false any preview is left as it is. When it is set, a null
            // fastView deletes an existing preview, and a given one updates the existing preview
            // or creates a new one. Each existence check reads past the cache.
            if (modifyFastView)
            {
                if (fastView == null)
                {
                    if (GetActionPreview(stored.LegacyId, true) != null)
                    {
                        RemoveFastViewAsync(stored.LegacyId).Wait();
                    }
                }
                else if (GetActionPreview(stored.LegacyId, true) != null)
                {
                    // The update goes by legacy id, and the cached preview is dropped so the next
                    // read fetches the new one.
                    client.ApiClient.ActionPreviewPutUpdateLegacyAsync(stored.LegacyId, new UpdatePreviewLegacyRequest { Format = (int)fastView.Format, Version = fastView.Version, Data = fastView.Data }, correlationId.ToString()).Wait();
                    cache.CurrentPatientCache.RemoveActionPreview(stored.LegacyId);
                }
                else
                {
                    // The create goes by the action's Guid and shares the action write's
                    // correlation id.
                    client.ActionPreviewPostCreateAsync(stored.Guid, new CreatePreviewRequest { Format = (int)fastView.Format, Version = fastView.Version, Data = fastView.Data }, correlationId.ToString()).Wait();
                }
            }
        }
        /// <summary>
        /// Nothing is sent when no setup is stored for the module.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeleteUserSetupAsync(int lUserID, int lModuleID)
        {
            UserMetadata existing = await client.UserMetadatasLegacyGetByContextAndNameAsync(lUserID, UserSetupsContext, lModuleID.ToString());
            if (existing != null)
            {
                await client.UserMetadataDeleteByIdAsync(existing.UserGuid, existing.Id, Guid.NewGuid().ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeletePatientSetupAsync(int patientID, int lModuleID)
        {
            await client.PatientSetupsDeleteByLegacyIdAndModuleIdAsync(patientID, lModuleID, Guid.NewGuid().ToString());
        }


        /// <summary>
        /// The session id mapping and the cached session are dropped only after the cloud deletion
        /// succeeds; a failed deletion leaves the caches as they were.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeleteSessionAsync(int lSessionID)
        {
            await client.PatientSessionsDeleteByLegacyIdAsync(lSessionID, Guid.NewGuid().ToString());
            cache.SessionLegacyIds.RemoveValuesByLegacyId(lSessionID);
            cache.CurrentPatientCache.RemoveSession(lSessionID);
        }

        /// <summary>
        /// The id mapping, the cached action and the cached preview are all removed, so no stale
        /// entry answers a later read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeleteActionAsync(int lActionID)
        {
            await client.ActionDeleteByLegacyIdAsync(lActionID, Guid.NewGuid().ToString());
            cache.ActionLegacyIds.RemoveValuesByLegacyId(lActionID);
            cache.CurrentPatientCache.RemoveAction(lActionID);
            cache.CurrentPatientCache.RemoveActionPreview(lActionID);
        }

        /// <summary>
        /// Writes an empty reference list through PutActionReferencesAsync, keeping every other
        /// field of the action.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeleteActionReferencesAsync(int lActionID)
        {
            await PutActionReferencesAsync(lActionID, new int[0]);
        }

        /// <summary>
        /// Every action of the module, read page by page; none of them are cached.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Action[]> GetActionCollectionAsync(int moduleID)
        {
            var actions = new List<Noah.Cloud.App.Public.Model.Action>();
            PagedCollectionOfAction page;
            do
            {
                page = await client.ApiClient.ActionsForModuleGetPagedAsync(moduleID, actions.Count, defaultFetchPerCall);
                actions.AddRange(page.Items);
            }
            while (page.Items.Count == defaultFetchPerCall);
            return actions.Select(ToAction).ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int> SetPreferenceAsync(int id, byte[] vaPreference, bool bAllowUpdate)
        {
            // A preference is tenant metadata of its own context; one that is set already is
            // changed only when the caller allows the update.
            Metadata existing = await GetTenantSettingAsync(PreferencesContext, id.ToString());
            if (existing != null && !bAllowUpdate)
            {
                throw new interop.NoahErrorDef.NoahDatabaseWriteErrorException();
            }
            // PutTenantSettingAsync reads the entry again to choose between update and create; a
            // null preference is stored as an empty array. The entry is then read once more for
            // its Id, which is noted in the event origin cache as a created or updated preference.
            await PutTenantSettingAsync(PreferencesContext, id.ToString(), Convert.ToBase64String(vaPreference ?? new byte[0]));
            Metadata stored = await GetTenantSettingAsync(PreferencesContext, id.ToString());
            cache.EventOriginCache.InsertOrUpdate(existing != null ? EventOriginsCacheKey.PreferenceUpdated : EventOriginsCacheKey.PreferenceCreated, stored.Id);
            // The id passed in is returned unchanged.
            return id;
        }

        /// <summary>
        /// Null when no preference is stored; a stored null value reads as an empty array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<byte[]> GetPreferenceAsync(int id)
        {
            Metadata preference = await GetTenantSettingAsync(PreferencesContext, id.ToString());
            return preference == null ? null : Convert.FromBase64String(preference.Value ?? "");
        }
        /// <summary>
        /// Asks in one call for the preview infos of the given ids, with a page exactly as large as
        /// the list. Returns the legacy ids of the actions that have a preview.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int[]> GetActionIDsWithFastViewAsync(int[] actionIds)
        {
            PagedCollectionOfActionPreviewInfo infos = await client.ActionPreviewInfosGetPagedAsync(actionIds, 0, actionIds.Length);
            return infos.Items.Select(i => i.LegacyId).ToArray();
        }

        /// <summary>
        /// Pages through every unbound action and keeps those whose ActionDate lies in the closed
        /// range from startdate to enddate. The offset counts every item read, not only the kept
        /// ones: after a first page of 4,800 with 10 in range, the next page starts at 4,800, not
        /// 10.
        /// </summary>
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
        /// <summary>
        /// Reads straight from the cloud, blocking, with no cache involved. Both outputs are null
        /// when there is no such action.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void GetUnBoundActionData(int actionID, out byte[] publicData, out byte[] privateData)
        {
            Noah.Cloud.App.Public.Model.UnBoundAction action = client.UnBoundActionGetByLegacyIdOnlyAsync(actionID).Result;
            publicData = action?.PublicData;
            privateData = action?.PrivateData;
        }

        /// <summary>
        /// Null when the cloud has no such action; otherwise only the legacy id is carried over.
        /// </summary>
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
        /// With modifyActionRefs false, an update keeps the stored references and a create sets
        /// none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void PutUnBoundAction(ref NoahDataObjects.UnBoundAction action, byte[] publicData, byte[] privateData)
        {
            PutUnBoundAction1(ref action, publicData, privateData, false, null);
        }

        /// <summary>
        /// Works like PutAction but with no eTag and no cache. An ActionID above 0 that exists is
        /// updated and keeps its stored description. Otherwise an action is created, dated now,
        /// with no description, keeping an id above 0 or letting the cloud assign one. The
        /// resulting id is written back into action.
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

        /// <summary>
        /// Reads the action and writes all its stored fields back with only the references
        /// replaced; an empty array clears them.
        /// </summary>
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
        /// <summary>
        /// Null when the action does not exist or has no references; otherwise a new array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int[]> GetUnBoundActionReferencesAsync(int lActionID)
        {
            return (await client.UnBoundActionGetByLegacyIdOnlyAsync(lActionID))?.References?.ToArray();
        }

        /// <summary>
        /// Keeps a copy of the action as it is now among its archived actions; answers the copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Action> ArchiveActionAsync(int lActionID)
        {
            return ToAction(await client.ActionArchivePostCreateLegacyAsync(lActionID, Guid.NewGuid().ToString()));
        }

        /// <summary>
        /// Every archived copy of the action, read page by page and converted; none are cached.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Action[]> GetArchivedActionsAsync(int lActionID)
        {
            var actions = new List<Noah.Cloud.App.Public.Model.Action>();
            PagedCollectionOfAction page;
            do
            {
                page = await client.ActionArchivesGetPagedAsync(lActionID, actions.Count, defaultFetchPerCall);
                actions.AddRange(page.Items);
            }
            while (page.Items.Count == defaultFetchPerCall);
            return actions.Select(ToAction).ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeleteArchivedActionsAsync(int lActionID)
        {
            await client.ActionArchivesDeleteByLegacyIdAsync(lActionID, Guid.NewGuid().ToString());
        }

        /// <summary>
        /// Only the legacy id of the archived copy is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.UnBoundAction> ArchiveUnBoundActionAsync(int lActionID)
        {
            Noah.Cloud.App.Public.Model.UnBoundAction archived = await client.UnBoundActionArchivePostCreateLegacyAsync(lActionID, Guid.NewGuid().ToString());
            return new NoahDataObjects.UnBoundAction { ActionID = archived.LegacyId };
        }

        /// <summary>
        /// Every archived copy of the unbound action, read page by page; each result carries only
        /// its legacy id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.UnBoundAction[]> GetArchivedUnBoundActionsAsync(int lActionID)
        {
            var actions = new List<Noah.Cloud.App.Public.Model.UnBoundAction>();
            PagedCollectionOfUnBoundAction page;
            do
            {
                page = await client.UnBoundActionArchivesGetPagedAsync(lActionID, actions.Count, defaultFetchPerCall);
                actions.AddRange(page.Items);
            }
            while (page.Items.Count == defaultFetchPerCall);
            return actions.Select(a => new NoahDataObjects.UnBoundAction { ActionID = a.LegacyId }).ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeleteArchivedUnBoundActionsAsync(int lActionID)
        {
            await client.UnBoundActionArchivesDeleteByLegacyIdAsync(lActionID, Guid.NewGuid().ToString());
        }

        /// <summary>
        /// Deletes the patient's identification for this manufacturer code and identification text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeletePatientIdentificationAsync(int patientID, int manufactureID, string identification)
        {
            await client.PatientIdentificationsDeleteByLegacyIdAndManufacturerCodeAsync(patientID, manufactureID, identification, Guid.NewGuid().ToString());
        }
        /// <summary>
        /// Reads one page only, so at most defaultFetchPerCall patient ids come back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int[]> GetPatientFromIdentificationAsync(string identification, int manufactureID)
        {
            PagedCollectionOfPatient patients = await client.PatientsGetListByManufacturerCodeAndIdentificationAsync(manufactureID, identification, 0, defaultFetchPerCall);
            return patients.Items.Select(p => p.LegacyId).ToArray();
        }
        /// <summary>
        /// The identification is created against the patient's Guid, which is resolved through the
        /// patient id map.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task PutPatientIdentificationAsync(int patientID, int manufactureID, string identification)
        {
            Guid patientGuid = await cache.PatientLegacyIds.GetGuidByLegacyIdAsync(patientID, client);
            await client.PatientIdentificationsPostCreateAsync(patientGuid, new CreatePatientIdentificationRequest { ManufacturerCode = manufactureID, Identification = identification }, Guid.NewGuid().ToString());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int> UpdatePatientIdBackEndSystemPatientIdAsync(int patientid, string besPid)
        {
            // The business system's patient id is kept in the patient's metadata; the patient's id
            // when it is set, 0 when there is no such patient.
            Noah.Cloud.App.Public.Model.Patient patient = await client.PatientsGetByLegacyIdAsync(patientid);
            if (patient == null)
            {
                return 0;
            }
            string correlationId = Guid.NewGuid().ToString();
            // The entry is found by context and name. An existing one is updated through its id;
            // otherwise one is created under BackEndSystemContext and BackEndSystemPatientIdName.
            // Both writes share one correlation id.
            PatientMetadata existing = await client.ApiClient.PatientMetadatasLegacyGetByContextAndNameAsync(patientid, BackEndSystemContext, BackEndSystemPatientIdName);
            if (existing != null)
            {
                await client.ApiClient.PatientMetadatasPutUpdateAsync(patient.Guid, existing.Id, new UpdatePatientMetadataRequest { Value = besPid }, correlationId);
            }
            else
            {
                await client.ApiClient.PatientMetadatasPostCreateAsync(patient.Guid, new CreatePatientMetadataRequest { Context = BackEndSystemContext, Name = BackEndSystemPatientIdName, Value = besPid }, correlationId);
            }
            return patientid;
        }

        /// <summary>
        /// The patient metadata the business system's patient id is kept under.
        /// </summary>
        const string BackEndSystemContext = "WSI";
        const string BackEndSystemPatientIdName = "BackEndSystemPatientId";

        [MethodImpl(MethodImplOptions.NoInlining)]
        void GetImportedValuesForNoah4User(ref NoahSystemCS_SharedLib.Noah4User noah4User)
        {
            return;
        }

        /// <summary>
        /// All users come from the user cache and are converted to Noah4User in the order the cache
        /// returns them.
        /// </summary>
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

        /// <summary>
        /// Null for a user id the user cache cannot find.
        /// </summary>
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

        /// <summary>
        /// An ID above 0 that the user cache knows is updated; otherwise a new account is created
        /// with the user name. On update, the initials and first name come from u while the last
        /// name and role are kept from the stored account. u's UserName is sent only on create. The
        /// stored account replaces the cached one, and its legacy id is returned.
        /// </summary>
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
            // The cloud's roles are its Noah roles: the role id is the NoahRoleId.
            UserRole role = await client.UserRoleGetByNoahRoleIdAsync((NoahRoleId)roleId);
            // Null when the cloud has no role with that id. Rights carries the role id as its
            // integer value.
            return role == null ? null : new Noah4UserRole { ID = role.LegacyId, RoleGUID = role.Guid, Name = role.Name, Rights = (int)role.NoahRoleId };
        }

        /// <summary>
        /// Asks for each value of the NoahRoleId enum in turn, one call each, and keeps the roles
        /// the cloud returns, in enum order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahSystemCS_SharedLib.Noah4UserRole[]> GetNoah4UserRolesAsync()
        {
            var roles = new List<Noah4UserRole>();
            foreach (NoahRoleId roleId in Enum.GetValues(typeof(NoahRoleId)))
            {
                Noah4UserRole role = await GetNoah4UserRoleAsync((int)roleId);
                if (role != null)
                {
                    roles.Add(role);
                }
            }
            return roles.ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task PutNoah4UserRoleAsync(NoahSystemCS_SharedLib.Noah4UserRole ur)
        {
        }

        /// <summary>
        /// The role of the user with this legacy id, or null when the cloud returns none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahSystemCS_SharedLib.Noah4UserRole> GetNoah4UserRoleFromUserIDAsync(int userId)
        {
            UserRole role = await client.UserUserRoleGetByLegacyIdAsync(userId);
            return role == null ? null : new Noah4UserRole { ID = role.LegacyId, RoleGUID = role.Guid, Name = role.Name, Rights = (int)role.NoahRoleId };
        }

        /// <summary>
        /// Ids of the patients matching both names. Only the first page is read, so at most
        /// defaultFetchPerCall ids come back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int[]> GetNoah4PatientIdsByFirstLastNameAsync(string firstName, string lastName)
        {
            return (await GetNoah4PatientsByFirstLastNameAsync(firstName, lastName)).Select(p => p.ID).ToArray();
        }
        /// <summary>
        /// Advanced search on first and last name; only the first page is read and converted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        async Task<NoahSystemCS_SharedLib.Noah4Patient[]> GetNoah4PatientsByFirstLastNameAsync(string firstName, string lastName)
        {
            PagedCollectionOfPatient patients = await client.PatientsPostAdvancedSearchPagedAsync(0, defaultFetchPerCall, new AdvancedSearchInput { FirstName = firstName, LastName = lastName }, Guid.NewGuid().ToString());
            return patients.Items.Select(ToNoah4Patient).ToArray();
        }

        /// <summary>
        /// Asks for a page of one. Returns -1 when no patient has the number, otherwise the first
        /// match's legacy id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int> GetPatientIDFromPatientNoAsync(string patientno)
        {
            PagedCollectionOfPatient patients = await client.PatientsPostAdvancedSearchPagedAsync(0, 1, new AdvancedSearchInput { PatientNo = patientno }, Guid.NewGuid().ToString());
            return patients.Items.Count == 0 ? -1 : patients.Items.First().LegacyId;
        }
        /// <summary>
        /// Without search text, the total of all patients is asked for. With search text, the
        /// search runs with a page size of 1 and only the total carried by the answer is used. A
        /// missing total counts as 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int> GetNoah4PatientsCountAsync(NoahSystemCS_SharedLib.Noah4GetPatients noah4getpatients)
        {
            if (string.IsNullOrEmpty(noah4getpatients.SearchText))
            {
                return await GetNoah4PatientsCount();
            }
            int? total = null;
            await Task.Run(() => GetNoah4Patients(new Noah4GetPatients { SearchText = noah4getpatients.SearchText, SearchColumns = noah4getpatients.SearchColumns, Take = 1 }, ref total));
            return total ?? 0;
        }
        /// <summary>
        /// Normalizes paging through GetJsonQueryPaged before searching. searchSpecifiedColumns is
        /// true only for a non-empty column list. QueryTotalNoOfPatients receives the cloud's total
        /// of matches, not the number of patients returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal NoahSystemCS_SharedLib.Noah4Patient[] GetNoah4Patients(NoahSystemCS_SharedLib.Noah4GetPatients noah4getpatients, ref int? QueryTotalNoOfPatients)
        {
            bool searchSpecifiedColumns = noah4getpatients.SearchColumns != null && noah4getpatients.SearchColumns.Length > 0;
            return GetNoah4PatientsPrivate(GetJsonQueryPaged(noah4getpatients), ref QueryTotalNoOfPatients, searchSpecifiedColumns);
        }

        /// <summary>
        /// Gets the Noah4 patient count.
        /// </summary>
        /// <returns>Count as Integer.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        async Task<int> GetNoah4PatientsCount()
        {
            int? total = null;
            // Goes straight to GetNoah4PatientsPrivate; a Take of 1 keeps the answer small, and
            // its total gives the count.
            await Task.Run(() => GetNoah4PatientsPrivate(new Noah4GetPatients { Take = 1 }, ref total, false));
            return total ?? 0;
        }

        /// <summary>
        /// Builds the DataTables query and sends it as JSON, with 1 when the caller named columns
        /// and 0 when not. Blocks on the answer and sets the total from it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        NoahSystemCS_SharedLib.Noah4Patient[] GetNoah4PatientsPrivate(NoahSystemCS_SharedLib.Noah4GetPatients noah4getpatients, ref int? QueryTotalNoOfPatients, bool searchSpecifiedColumns)
        {
            DataTablesPostModel query = CreateQueryPostModel(noah4getpatients, ref QueryTotalNoOfPatients, searchSpecifiedColumns);
            PagedCollectionOfPatient patients = client.PatientsPostSearchAsync(searchSpecifiedColumns ? 1 : 0, Newtonsoft.Json.JsonConvert.SerializeObject(query), Guid.NewGuid().ToString()).Result;
            QueryTotalNoOfPatients = patients.Total;
            return patients.Items.Select(ToNoah4Patient).ToArray();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        DataTablesPostModel CreateQueryPostModel(NoahSystemCS_SharedLib.Noah4GetPatients noah4Getpatients, ref int? queryTotalNoOfPatients, bool searchSpecifiedColumns)
        {
            // The named columns (patient column names, col*) are searched, else the default ones;
            // the page is the query's.
            IEnumerable<string> columns = searchSpecifiedColumns
                ? noah4Getpatients.SearchColumns.Select(c => patientsColumnsMap.TryGetValue(c, out string cloudColumn) ? cloudColumn : c)
                : searchColumns;
            // Skip and Take become the query's start and length, and draw is fixed at 1. A null
            // search text is sent as an empty string.
            var query = new DataTablesPostModel
            {
                draw = 1,
                start = noah4Getpatients.Skip,
                length = noah4Getpatients.Take,
                search = new DataTablesPostModel.SearchData { value = noah4Getpatients.SearchText ?? "" }
            };
            // Each column is sent as searchable, with the same text as data and name. For
            // SearchColumns { Patient.colFIRST_NAME, "City" } the columns sent are FirstName and
            // City.
            query.columns.AddRange(columns.Select(c => new DataTablesPostModel.ColumnData { data = c, name = c, searchable = true }));
            return query;
        }

        /// <summary>
        /// Builds a new query and leaves the caller's unchanged. A Skip of -5 becomes 0, a Take of
        /// 0 becomes defaultFetchPerCall (4800), and a Take of 20 stays 20.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        NoahSystemCS_SharedLib.Noah4GetPatients GetJsonQueryPaged(NoahSystemCS_SharedLib.Noah4GetPatients noah4Getpatients)
        {
            // A query without a page size asks for one page of the default size.
            return new Noah4GetPatients
            {
                SearchText = noah4Getpatients.SearchText,
                SearchColumns = noah4Getpatients.SearchColumns,
                Skip = Math.Max(0, noah4Getpatients.Skip),
                Take = noah4Getpatients.Take > 0 ? noah4Getpatients.Take : defaultFetchPerCall
            };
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
            // A host that already contains "://" keeps its own scheme; otherwise https is put in
            // front. The port and path follow, so an empty path leaves the URL ending in "/".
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
            // Every value is set before authenticated, so if a call fails, the exception stops the
            // later steps and leaves the flag as it was.
            UserAccount self = await client.UserAccountsGetSelfAsync();
            currentUserId = self.LegacyId;
            tenantId = self.TenantId;
            cache.Users.SetValues(self);
            PermissionsHelper.CurrentUser = ToUser(self);
            authenticated = true;
        }

        /// <summary>
        /// Read-only views of what ConnectAsync set.
        /// </summary>
        internal bool Authenticated => authenticated;

        internal int CurrentUserId => currentUserId;

        internal Guid TenantId => tenantId;

        /// <summary>
        /// False both when the cloud has no configuration for the type and when the configuration
        /// is disabled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<bool> IsFastViewEnabledAsync(int fastViewTypeId)
        {
            FastViewConfiguration configuration = await client.FastViewConfigurationGetByTypeIdAsync(fastViewTypeId);
            return configuration != null && configuration.Enabled;
        }

        /// <summary>
        /// All sessions of the patient, read page by page until a short page arrives.
        /// </summary>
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

        /// <summary>
        /// Null in, null out. Only the session and patient legacy ids, the Guid and the create date
        /// are carried over.
        /// </summary>
        static NoahDataObjects.Session ToSession(Noah.Cloud.App.Public.Model.Session session)
        {
            return session == null ? null : new NoahDataObjects.Session { m_intN_SessionID = session.LegacyId, m_intN_PatientID = session.PatientLegacyId, SessionGuid = session.Guid, CreateDate = session.CreateDate };
        }

        /// <summary>
        /// Null in, null out. The cloud's Gender becomes Sex; other fields map by name.
        /// </summary>
        static NoahDataObjects.Patient ToPatient(Noah.Cloud.App.Public.Model.Patient patient)
        {
            return patient == null ? null : new NoahDataObjects.Patient
            {
                m_intN_PatientID = patient.LegacyId,
                PatientGuid = patient.Guid,
                PatientNo = patient.PatientNo,
                FirstName = patient.FirstName,
                LastName = patient.LastName,
                DateOfBirth = patient.DateOfBirth,
                Sex = patient.Gender,
                CreateDate = patient.CreateDate
            };
        }

        /// <summary>
        /// Null in, null out. Public data, private data and references are not copied into the
        /// result.
        /// </summary>
        static NoahDataObjects.Action ToAction(Noah.Cloud.App.Public.Model.Action action)
        {
            return action == null ? null : new NoahDataObjects.Action
            {
                ActionID = action.LegacyId,
                ActionGuid = action.Guid,
                SessionID = action.SessionId,
                ModuleID = action.ModuleId,
                DataType = action.DataTypeCode,
                DataFmtStd = action.DataFmtStd,
                Description = action.Description,
                ActionDate = action.ActionDate,
                LastModifiedDate = action.LastModifiedDate
            };
        }

        /// <summary>
        /// Null in, null out. IsAdmin is 1 only for the Administrator role and 0 for every other
        /// role.
        /// </summary>
        static NoahDataObjects.User ToUser(UserAccount user)
        {
            return user == null ? null : new NoahDataObjects.User { UserId = user.LegacyId, UserGuid = user.Guid, UserName = user.UserName, IsAdmin = user.NoahRoleId == NoahRoleId.Administrator ? 1 : 0 };
        }

        /// <summary>
        /// Expects a non-null account. Rights is the role id as an integer, and Name takes the
        /// first name.
        /// </summary>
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

        /// <summary>
        /// Expects a non-null patient. A missing birth date becomes DateTime.MinValue, and Active
        /// becomes 1 or 0.
        /// </summary>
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
                LastModifiedDate = patient.LastModifiedDate,
                ActivePatient = (short)(patient.Active ? 1 : 0)
            };
        }

        #endregion

        #region data manager members of NoahDatabaseCoreCloud

        /// <summary>
        /// The user metadata context the module setups of a user are kept under (name: module id).
        /// </summary>
        const string UserSetupsContext = "ModuleSetups";

        /// <summary>
        /// The tenant metadata contexts of the preferences and the global client settings.
        /// </summary>
        const string PreferencesContext = "Preferences";
        const string ClientSettingsContext = "ClientSettings";

        internal readonly int LoginBulittInUserAll = 1;
        internal readonly int LoginUserNoah = 2;
        internal readonly int LoginUserGalsaza = 4;

        /// <summary>
        /// Set only by the constructor that takes a log session; null when the other constructor is
        /// used.
        /// </summary>
        Helpers.CloudLog.CloudLogSession cloudLogSession;

        /// <summary>
        /// Created on the first read of DataCfgManager.
        /// </summary>
        NoahCloudCfgDatabaseInterface dataCfgManager;

        /// <summary>
        /// The manager of the session that the server's log names.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CloudDataManager(string apiHostname, int apiPort, string bpiToken, string idpServerName, int idpPortNo, Helpers.CloudLog.CloudLogSession cloudLogSession)
            : this(apiHostname, apiPort, bpiToken, idpServerName, idpPortNo)
        {
            // Runs after the chained constructor has built the client and the cache.
            this.cloudLogSession = cloudLogSession;
        }

        /// <summary>
        /// The configuration database over this manager.
        /// </summary>
        internal NoahCloudCfgDatabaseInterface DataCfgManager
        {
            get
            {
                // Created on the first read and reused afterwards; the access layer is built over
                // this manager.
                if (dataCfgManager == null)
                {
                    dataCfgManager = new NoahCloudCfgDatabaseInterface(new NoahCloudCfgDatabaseAccesslayer(this));
                }
                return dataCfgManager;
            }
        }

        /// <summary>
        /// Checks that the manager is signed in: whether it is, its tenant and the signed-in user.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Tuple<bool, Guid, NoahDataObjects.User> CheckLogin()
        {
            if (!authenticated)
            {
                throw new interop.NoahErrorDef.NoahException(interop.NoahErrorDef.ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }
            // The first item is true whenever the method returns. The user is read through the
            // user cache, blocking on it.
            return Tuple.Create(authenticated, tenantId, GetUserAsync(currentUserId).Result);
        }

        /// <summary>
        /// Reads all users from the user cache and returns the first whose name matches ignoring
        /// case (ordinal). Null when none matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.User> GetUserAsync(string userName)
        {
            UserAccount[] users = await cache.Users.GetSrcUsersAsync(mapper, client);
            return ToUser(users.FirstOrDefault(u => string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahServerLib.PatientSetup[]> GetPatientsSetupAsyncPrivate(int patientId, int moduleId)
        {
            // The two arrays from GetPatientsSetup are joined by index into one setup each, all
            // for patientId, on a pool thread.
            return await Task.Run(() =>
            {
                GetPatientsSetup(patientId, moduleId, out int[] moduleIds, out List<byte[]> setups);
                return moduleIds.Select((m, i) => new NoahServerLib.PatientSetup { PatientID = patientId, ModuleID = m, Data = setups[i] }).ToArray();
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahServerLib.PatientSetup[]> GetPatientSetupForCompanyModulesAsyncPrivate(int moduleId)
        {
            // The three parallel arrays are joined by index, so setup i takes patient i, module i
            // and data i.
            return await Task.Run(() =>
            {
                GetPatientsSetup(moduleId, out int[] patientIds, out int[] moduleIds, out List<byte[]> setups);
                return moduleIds.Select((m, i) => new NoahServerLib.PatientSetup { PatientID = patientIds[i], ModuleID = m, Data = setups[i] }).ToArray();
            });
        }

        /// <summary>
        /// Puts the session; a new one gets its id and Guid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void PutSessionPrivate(NoahDataObjects.Session session)
        {
            // An unset create date becomes the local time now before the put.
            if (session.CreateDate == DateTime.MinValue)
            {
                session.CreateDate = DateTime.Now;
            }
            session.m_intN_SessionID = PutSessionAsync(session.m_intN_SessionID, session.m_intN_PatientID, session.CreateDate).Result;
            // A second call reads the stored session back for its Guid. For a session that already
            // existed, the id stays the same.
            session.SessionGuid = client.PatientSessionsGetByLegacySessionIdOnlyAsync(session.m_intN_SessionID).Result.Guid;
        }

        /// <summary>
        /// The actions of a patient whose data type the filter names (all with no data types).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Action[]> GetActionsAsyncPrivate(int patientId, NoahDataObjects.ActionFilter filter)
        {
            var actions = new List<Noah.Cloud.App.Public.Model.Action>();
            PagedCollectionOfAction page;
            do
            {
                // A null filter passes null as the data types.
                page = await client.ActionsForLegacyPatientAndDataTypesGetPagedAsync(patientId, actions.Count, defaultFetchPerCall, filter?.DataTypes);
                actions.AddRange(page.Items);
            }
            while (page.Items.Count == defaultFetchPerCall);
            return actions.Select(ToAction).ToArray();
        }

        /// <summary>
        /// A manufacturer id is usable when the cloud knows the manufacturer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<bool> HasAccessToManIDAsync(int manufacturerId)
        {
            return await client.ManufacturersGetByCodeAsync(manufacturerId) != null;
        }

        /// <summary>
        /// The patients of the list the user may read; none at all is an error (NOAH_ERROR_NO_PATIENTS).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int[]> RemoveDeniedPatientsFromArrayAsync(int[] patientIds, bool isAllowedForOtherUsersPatients)
        {
            // Only a null or empty list is rejected. When every id is denied, the result is an
            // empty array.
            if (patientIds == null || patientIds.Length == 0)
            {
                throw new interop.NoahErrorDef.NoahException(interop.NoahErrorDef.ENOAHErrorCode.NOAH_ERROR_NO_PATIENTS);
            }
            var allowed = new List<int>();
            // One access check per id, in order, each awaited before the next; duplicates stay as
            // given.
            foreach (int patientId in patientIds)
            {
                if (await PatientHelpersCloud.HasAccessToPatientAsync(this, patientId, isAllowedForOtherUsersPatients, false))
                {
                    allowed.Add(patientId);
                }
            }
            return allowed.ToArray();
        }

        /// <summary>
        /// Creates the patient when the cloud does not have its id yet, else updates it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.Patient> PutPatientPrivate(NoahDataObjects.Patient patient)
        {
            string correlationId = Guid.NewGuid().ToString();
            // An id above 0 that the cloud knows is updated with the stored eTag. Otherwise the
            // patient is created, keeping an id above 0 or letting the cloud assign one.
            Noah.Cloud.App.Public.Model.Patient existing = patient.m_intN_PatientID > 0 ? await client.PatientsGetByLegacyIdAsync(patient.m_intN_PatientID) : null;
            Noah.Cloud.App.Public.Model.Patient stored;
            if (existing != null)
            {
                stored = await client.PatientsPutUpdateLegacyAsync(patient.m_intN_PatientID, new UpdatePatientLegacyRequest
                {
                    PatientNo = patient.PatientNo,
                    FirstName = patient.FirstName,
                    LastName = patient.LastName,
                    DateOfBirth = patient.DateOfBirth,
                    Gender = patient.Sex
                }, existing.ETag, correlationId);
                cache.EventOriginCache.InsertOrUpdate(EventOriginsCacheKey.PatientUpdated, stored.Guid);
                // Cached actions go only when the updated patient is the current one.
                if (cache.CurrentPatientCache.CurrentPatientId == stored.LegacyId)
                {
                    cache.CurrentPatientCache.Clear();
                }
            }
            else
            {
                stored = await client.PatientsPostCreateAsync(new CreatePatientRequest
                {
                    LegacyId = patient.m_intN_PatientID > 0 ? (int?)patient.m_intN_PatientID : null,
                    PatientNo = patient.PatientNo,
                    FirstName = patient.FirstName,
                    LastName = patient.LastName,
                    DateOfBirth = patient.DateOfBirth,
                    Gender = patient.Sex
                }, correlationId);
                cache.EventOriginCache.InsertOrUpdate(EventOriginsCacheKey.PatientCreated, stored.Guid);
            }
            // Both paths record the Guid and legacy id in the patient id map, and the converted
            // stored patient is returned.
            cache.PatientLegacyIds.SetValues(stored.Guid, stored.LegacyId);
            return ToPatient(stored);
        }

        /// <summary>
        /// Checks a user's login against the cloud; userid is set only when it is right.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ValidateLogin_(Guid tenantId, string username, byte[] password, NoahServerProxy.NoahDataObjectWrapper.UserPasswordTypes passwordType, out int userid)
        {
            // userid stays 0 for a wrong login, and also for a right one whose name the user cache
            // cannot find.
            userid = 0;
            // The password bytes are sent as the hash; the call blocks until the answer arrives.
            bool valid = client.ApiClient.UserAccountsPostValidateLoginAsync(new ValidateLoginRequest { TenantId = tenantId, UserName = username, PasswordHash = password }, Guid.NewGuid().ToString()).Result;
            if (valid)
            {
                userid = GetUserAsync(username).Result?.UserId ?? 0;
            }
            return valid;
        }

        /// <summary>
        /// What a client may read before it signs in: the users (a Noah4User array) to pick from.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<object> DataAccessNoLogin(object request)
        {
            // Any other request answers null.
            if (request is Noah4User[] || request is Noah4User)
            {
                return await GetUsersAsync();
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.ManufacturerSetup[]> GetManufacturerSetupAsyncPrivate(int manufacturerId, string[] keys)
        {
            // One call for the keys given; each item becomes a ManufacturerSetup with its code,
            // key and data.
            var page = await client.ManufacturerSetupsGetPagedByManufacturerCodeAndKeysAsync(manufacturerId, keys);
            return page.Items.Select(m => new NoahDataObjects.ManufacturerSetup { ManufacturerID = m.ManufacturerCode, Key = m.Key, SetupData = m.Data }).ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<string[]> GetManufacturerSetupKeysAsyncPrivate(int manufacturerId)
        {
            // A null answer becomes an empty array.
            return await client.ManufacturerSetupsKeysGetByCodeAsync(manufacturerId) ?? new string[0];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task PutManufacturerSetupAsyncPrivate(NoahDataObjects.ManufacturerSetup[] setupData)
        {
            // One call per item, in order, each with its own correlation id. A failure ends the
            // loop and leaves the earlier items written.
            foreach (var setup in setupData)
            {
                await client.ApiClient.ManufacturerSetupsPutAsync(setup.ManufacturerID, new CreateManufacturerSetupRequest { Key = setup.Key, Data = setup.SetupData }, Guid.NewGuid().ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task PutAppPermissionsAsyncPrivate(NoahDataObjects.AppPermission[] appPermissions)
        {
            // The permission id is both the path id and the body's LegacyId; the type is sent as
            // its integer value.
            foreach (var p in appPermissions)
            {
                await client.ApiClient.AppPermissionsPutLegacyAsync(p.PermissionID, new Noah.Cloud.App.Public.Model.AppPermission
                {
                    LegacyId = p.PermissionID,
                    Name = p.Name,
                    DataType = (int)p.Type,
                    Required = p.Required,
                    Default = p.Default,
                    ReadOnly = p.ReadOnly,
                    MinLength = p.MinLength,
                    MaxLength = p.MaxLength
                }, Guid.NewGuid().ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataObjects.AppPermission[]> GetAppPermissionsAsyncPrivate()
        {
            // Only one page is read, so at most defaultFetchPerCall permissions are returned.
            var page = await client.AppPermissionsGetPagedAsync(0, defaultFetchPerCall);
            return page.Items.Select(p => NoahDataObjects.AppPermission.MakeAppPermission(p.LegacyId, p.Name, (NoahDataObjects.DataType)p.DataType, p.Required, p.Default, p.ReadOnly, p.MinLength, p.MaxLength)).ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DelAppPermissionsAsyncPrivate(NoahDataObjects.AppPermission[] appPermissions)
        {
            // One deletion per item, in order; a failure ends the loop after the earlier
            // deletions.
            foreach (var p in appPermissions)
            {
                await client.AppPermissionDeleteByLegacyIdAsync(p.PermissionID, Guid.NewGuid().ToString());
            }
        }

        /// <summary>
        /// The cloud signs users in through its identity provider (the Noah login type), with
        /// no built-in users.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Task<int> GetLoginSystemAsync()
        {
            return Task.FromResult((int)LoginSystemInf.Noah3LoginType.External);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Task<int> GetLoginSystemBuiltInUsersAsync()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Makes sure the client's event subscription exists, and returns its id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<Guid> EnsureEventSubscrSetUpAsync()
        {
            // A null list counts as none. The first subscription whose name equals
            // defaultEventSubscrName is reused; otherwise one is created with that name.
            var subscriptions = await client.ApiClient.EventSubscriptionsGetAsync();
            var existing = subscriptions?.FirstOrDefault(e => e.Name == defaultEventSubscrName);
            if (existing != null)
            {
                return existing.Id;
            }
            var created = await client.EventSubscriptionsPostCreateAsync(new Noah.Cloud.App.Public.Model.Events.CreateEventSubscriptionRequest { Name = defaultEventSubscrName }, Guid.NewGuid().ToString());
            return created.Id;
        }

        /// <summary>
        /// Forgets the sign-in: the caches go, and the next call must connect again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Task InvalidateAuthentication()
        {
            authenticated = false;
            cache.Clear();
            return Task.CompletedTask;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task LogOffOnThisDevice()
        {
            // The cloud log-off runs first. If it fails, the exception propagates and the local
            // sign-in flag and caches stay as they are.
            await client.LogOffOnThisDeviceAsync();
            await InvalidateAuthentication();
        }

        /// <summary>
        /// These members expose parts of the cache, and remove single id mappings, for code outside
        /// this class.
        /// </summary>
        internal FastViewsEnabled FastViewsEnabledCache => cache.FastViewsEnabled;

        internal EventOriginCache EventOriginsCache => cache.EventOriginCache;

        internal Users UsersCache => cache.Users;

        internal void PatientLegacyIdsCacheRemove(int patientId) => cache.PatientLegacyIds.RemoveValuesByLegacyId(patientId);

        internal void SessionLegacyIdsCacheRemove(int sessionId) => cache.SessionLegacyIds.RemoveValuesByLegacyId(sessionId);

        internal void ActionLegacyIdsCacheRemove(int actionId) => cache.ActionLegacyIds.RemoveValuesByLegacyId(actionId);

        internal void UsersCacheRemove(Guid userGuid) => cache.Users.RemoveValuesByGuid(userGuid);

        /// <summary>
        /// The patient changed elsewhere: the cached copy goes.
        /// </summary>
        internal void UpdateCachedPatient(int patientId)
        {
            if (cache.CurrentPatientCache.CurrentPatientId == patientId)
            {
                cache.CurrentPatientCache.Clear();
            }
        }

        /// <summary>
        /// Drops both the cached action and its preview, so the next reads of either go to the
        /// cloud.
        /// </summary>
        internal void UpdateCachedAction(int actionId)
        {
            cache.CurrentPatientCache.RemoveAction(actionId);
            cache.CurrentPatientCache.RemoveActionPreview(actionId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<Metadata> GetTenantMetadataAsync(Guid metadataGuid)
        {
            return await client.MetadataGetByIdAsync(metadataGuid);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahGlobalObjects.Manufacturer> GetManufacturerAsync(Guid manufacturerGuid)
        {
            var manufacturer = await client.ManufacturersGetByIdAsync(manufacturerGuid);
            return manufacturer == null ? null : new NoahGlobalObjects.Manufacturer { Id = manufacturer.Code, Name = manufacturer.Name };
        }

        /// <summary>
        /// A global list of the cloud (action categories, data types, manufacturers, module
        /// categories, protocols).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<List<GlobalListItem>> GetGlobalListAsync(string list)
        {
            // Every item of the named list, read page by page until a short page arrives.
            var items = new List<GlobalListItem>();
            PagedCollectionOfGlobalListItem page;
            do
            {
                page = await client.ApiClient.GlobalListGetPagedAsync(list, items.Count, defaultFetchPerCall);
                items.AddRange(page.Items);
            }
            while (page.Items.Count == defaultFetchPerCall);
            return items;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<List<NoahGlobalObjects.Manufacturer>> GetManufacturersAsync()
        {
            // The manufacturers list, keeping only the code and name of each.
            return (await GetGlobalListAsync("manufacturers")).Select(m => new NoahGlobalObjects.Manufacturer { Id = m.Code, Name = m.Name }).ToList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahGlobalFiles> GetLatestNoahGlobalFileAsync(NoahGlobalFilesType fileType)
        {
            return await client.GetLatestNoahGlobalFilesAsync(fileType);
        }

        /// <summary>
        /// A tenant metadata entry of a context, or null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        async Task<Metadata> GetTenantSettingAsync(string context, string name)
        {
            return await client.MetadataGetByContextAndNameAsync(context, name);
        }

        /// <summary>
        /// Reads first to choose: an existing entry is updated through its Id, otherwise one is
        /// created with the context and name. Both paths share one correlation id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        async Task PutTenantSettingAsync(string context, string name, string value)
        {
            string correlationId = Guid.NewGuid().ToString();
            Metadata existing = await GetTenantSettingAsync(context, name);
            if (existing != null)
            {
                await client.MetadataPutUpdateAsync(existing.Id, new UpdateMetadataRequest { Value = value }, correlationId);
            }
            else
            {
                await client.MetadataPostCreateAsync(new CreateMetadataRequest { Context = context, Name = name, Value = value }, correlationId);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task SetGlobalClientSettingsAsync(string key, object o)
        {
            // ObjectSerializer turns the object into text, and GetGlobalClientSettingsAsync turns
            // it back.
            await PutTenantSettingAsync(ClientSettingsContext, key, ObjectSerializer.ObjectToString(o));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<object> GetGlobalClientSettingsAsync(string key)
        {
            Metadata setting = await GetTenantSettingAsync(ClientSettingsContext, key);
            // Null when no setting is stored under the key.
            return setting == null ? null : ObjectSerializer.StringToObject(setting.Value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task RemoveGlobalClientSettingsAsync(string key)
        {
            // Nothing is sent when no setting is stored under the key.
            Metadata setting = await GetTenantSettingAsync(ClientSettingsContext, key);
            if (setting != null)
            {
                await client.MetadataDeleteByIdAsync(setting.Id, Guid.NewGuid().ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<int> GetGlobobVersionAsync()
        {
            return await client.NoahGlobalSettingsVersionGetAsync();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<CloudVersionInfo> GetCloudVersionInfoAsync()
        {
            // Only the name and software revision are copied.
            CloudVersionInfo ret = new CloudVersionInfo();
            var info = await client.GetCloudVersionInfoAsync();
            ret.Name = info.Name;
            ret.SoftwareRevision = info.SoftwareRevision;
            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<DatabaseBlobs> GetMaxBlobSizesAsync()
        {
            DatabaseBlobs ret = new DatabaseBlobs();
            var limits = await client.NoahBlobSizeLimitsGetAsync();
            // A null answer leaves both limits at their default values.
            if (null != limits)
            {
                ret.MaxSize = limits.Size;
                ret.MaxCountPerMonth = limits.TransfersPerMonth;
            }
            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<List<PortalInfo>> GetPortalInfosAsync()
        {
            return (await client.PortalInfosGetAsync()).ToList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task HIPAALogAddRecAsync(NoahDataInterfaces.HIPAALogRec hlr)
        {
            // Copies the record's time, user, patient and event into an activity log record.
            await client.ActivityLogsPostCreateAsync(new ActivityLogRecord { Time = hlr.Time, UserLegacyId = hlr.UserId, PatientLegacyId = hlr.PatientId, Event = hlr.Event }, Guid.NewGuid().ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahDataInterfaces.HIPAALogCapabilities> HIPAALogGetCapabiltiesAsync()
        {
            // The cloud's capabilities value is cast to the local enum.
            return (NoahDataInterfaces.HIPAALogCapabilities)await client.ApiClient.ActivityLogCapabilitiesGetAsync();
        }

        #endregion

        #region configuration records

        /// <summary>
        /// Null in, null out; the stored value is wrapped in EntryValues.
        /// </summary>
        static Model.DTOs.Entry ToEntry(ConfigurationEntry entry)
        {
            return entry == null ? null : new Model.DTOs.Entry { id = entry.Id, key = entry.Key, objectType = entry.ObjectType, objectValue = new Model.DTOs.EntryValues(entry.ObjectValue), dateSaved = entry.DateSaved };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<List<Model.DTOs.Entry>> GetCloudDataConfigurationsByScopeAsync(string search)
        {
            // Only one page is read, so at most defaultFetchPerCall entries match the search text.
            var page = await client.ApiClient.ConfigurationsGetPagedAsync(search, 0, defaultFetchPerCall);
            return page.Items.Select(ToEntry).ToList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<Model.DTOs.Entry> GetCloudDataConfigurationByScopeAsync(string search)
        {
            // The first entry the search returns, or null.
            return (await GetCloudDataConfigurationsByScopeAsync(search)).FirstOrDefault();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<Model.DTOs.Entry> GetCloudDataConfigurationByKeyAsync(string search)
        {
            // Runs the same search as the scope lookup, with the key as the search text.
            return (await GetCloudDataConfigurationsByScopeAsync(search)).FirstOrDefault();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<Model.DTOs.Entry> GetCloudDataConfigurationByIdAsync(string id)
        {
            // Searches with "id:" followed by the id, so id "abc" becomes "id:abc".
            return (await GetCloudDataConfigurationsByScopeAsync("id:" + id)).FirstOrDefault();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task DeleteConfigurationByKeyAsync(string key)
        {
            await client.ApiClient.ConfigurationsDeleteByKeyAsync(key, Guid.NewGuid().ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task CreateConfigurationRecordAsync(string key, Dictionary<string, object> records)
        {
            // The dictionary is sent as the record's value under the key.
            await client.ApiClient.ConfigurationsPostCreateAsync(new CreateConfigurationRequest { Key = key, ObjectValue = records }, Guid.NewGuid().ToString());
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Dispose of any database connections and release memory.
        /// </summary>
        public void Dispose()
        {
            // After Dispose(true), the finalizer is suppressed, as in the usual dispose pattern.
            Dispose(true);

            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Subclasses may override this; here it only logs the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // do nothing for now.
            log.Debug("called with disposing parameter: " + disposing);
        }

        #endregion
    }
}
