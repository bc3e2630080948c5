/*
 * Wraps a NoahCloudAppApiClient so the rest of the program reaches the cloud service through one
 * object whose methods mostly keep the client's own names and arguments. Each constructor builds
 * the client once, either from client credentials or from a refresh token, and stores the tenant
 * Guid as a string; every wrapper method then goes through that single client instance. Nearly
 * every public method takes the same two steps: it passes its own name to TADProxy.WriteDebugFile,
 * then awaits the matching client call with its arguments unchanged and returns the result. Only
 * PortalInfosGetAsync and GetLatestNoahGlobalFilesAsync reshape what comes back, turning the
 * service's Portal and NoahGlobalFile models into the program's PortalInfo and NoahGlobalFiles
 * types. Apart from construction, no call here depends on another having run first.
 */
using Noah.Cloud.App.ApiClient;
using Noah.Cloud.App.Public.Model;
using Noah.Cloud.App.Public.Model.AdvancedSearch;
using Noah.Cloud.Common.Public.Model;
using Polly;
using Polly.Extensions.Http;
using Microsoft.Extensions.Http;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Action = Noah.Cloud.App.Public.Model.Action;

namespace NoahDatabaseCoreCloud
{
    partial class ApiClientWrapper
    {
        /// <summary>
        /// The one client that every wrapper method forwards to; it is assigned only in the
        /// constructors and is also handed out through ApiClient, so code using that property works
        /// on this same instance, not a copy.
        /// </summary>
        private NoahCloudAppApiClient client;

        /// <summary>
        /// Holds the tenant in Guid.ToString()'s default form: 32 hex digits in five
        /// hyphen-separated groups, 36 characters in all.
        /// </summary>
        private string tenantId;

        /// <summary>
        /// The underlying client, for the calls the wrapper does not forward (the users cache
        /// pages through the users with it).
        /// </summary>
        internal NoahCloudAppApiClient ApiClient => client;

        /// <summary>
        /// NoInlining, as on every member here, stops the JIT from folding the method into its
        /// caller, so each wrapper call keeps its own frame and shows up by name in stack traces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiClientWrapper(string baseUrl, bool useAuthentication, string tokenEndpointUrl, string clientId, string clientSecret, string clientScope, Guid tenantIdGuid)
        {
            this.tenantId = tenantIdGuid.ToString();
            // Builds the client from the client id, secret and scope and the token endpoint; the
            // empty PolicyHttpMessageHandler array means this wrapper supplies no Polly policy
            // handler of its own.
            client = new DefaultNoahCloudAppApiClient(baseUrl, tokenEndpointUrl, clientId, clientSecret, clientScope, new PolicyHttpMessageHandler[0]);
            LogVersionInfoAsync();
        }

        /// <summary>
        /// Second way to build the wrapper: an existing refresh token replaces the client secret,
        /// and DefaultNoahCloudAppApiClient.FromRefreshToken creates the client; the tenant string
        /// and the empty handler array are set up as in the first constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiClientWrapper(string baseUrl, string tokenEndpointUrl, string clientId, string clientScope, string refreshToken, Guid tenantIdGuid)
        {
            this.tenantId = tenantIdGuid.ToString();
            client = DefaultNoahCloudAppApiClient.FromRefreshToken(baseUrl, tokenEndpointUrl, clientId, clientScope, refreshToken, new PolicyHttpMessageHandler[0]);
            LogVersionInfoAsync();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogVersionInfoAsync()
        {
        }

        /// <summary>
        /// Returns a Task with no value that completes when the client call does; x_Correlation_ID
        /// defaults to an empty string and is forwarded unchanged, since no correlation value is
        /// generated here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task ExternalEventPostCreateAsync(ExternalEventRequest request, string x_Correlation_ID = "")
        {
            // The debug write runs synchronously before any request is sent; because the method is
            // async, an exception from it or from the client is not thrown at the call site but
            // stored in the returned Task and rethrown when that Task is awaited.
            TADProxy.WriteDebugFile(nameof(ExternalEventPostCreateAsync));

            // Awaiting here, rather than returning the client's Task directly, keeps this method's
            // frame in the async chain, which matters for the stack traces NoInlining preserves.
            await client.ExternalEventPostCreateAsync(request, x_Correlation_ID);
        }

        /// <summary>
        /// Looks a patient up by the integer legacy id, unlike PatientsGetByIdAsync, which takes
        /// the cloud Guid; the client method it calls is named PatientGetByLegacyIdAsync, in the
        /// singular.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Patient> PatientsGetByLegacyIdAsync(int legacyPatientId)
        {
            TADProxy.WriteDebugFile(nameof(PatientsGetByLegacyIdAsync));

            return await client.PatientGetByLegacyIdAsync(legacyPatientId);
        }

        /// <summary>
        /// Guid-keyed lookup; whatever the client yields for an unknown id, a null or an exception,
        /// reaches the caller unchanged, since nothing here inspects the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Patient> PatientsGetByIdAsync(Guid patientId)
        {
            TADProxy.WriteDebugFile(nameof(PatientsGetByIdAsync));

            return await client.PatientsGetByIdAsync(patientId);
        }

        /// <summary>
        /// Same legacy-id pattern for user accounts: the int is forwarded as is, so a zero or
        /// negative id is not rejected here but left to the client and service.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<UserAccount> UserAccountsGetByLegacyIdAsync(int legacyUserAccountId)
        {
            TADProxy.WriteDebugFile(nameof(UserAccountsGetByLegacyIdAsync));

            return await client.UserAccountsGetByLegacyIdAsync(legacyUserAccountId);
        }

        /// <summary>
        /// Even though System is imported, the using alias at the top takes precedence, so Action
        /// in this file is the cloud model type, not the System.Action delegate; removing that
        /// alias would change what these signatures mean.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Action> ActionGetByLegacyActionIdAsync(int legacyActionId)
        {
            TADProxy.WriteDebugFile(nameof(ActionGetByLegacyActionIdAsync));

            return await client.ActionGetByLegacyActionIdAsync(legacyActionId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<UserAccount> UserAccountsGetSelfAsync()
        {
            TADProxy.WriteDebugFile(nameof(UserAccountsGetSelfAsync));

            return await client.UserAccountsGetSelfAsync();
        }

        /// <summary>
        /// skip and take are forwarded unchanged with no range check, so a zero or negative value
        /// reaches the service as given; in the usual skip/take reading, skip 100 with take 50 asks
        /// for items 101 to 150.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<PagedCollectionOfUserAccount> UserAccountsGetPagedAsync(int skip, int take)
        {
            TADProxy.WriteDebugFile(nameof(UserAccountsGetPagedAsync));

            return await client.UserAccountsGetPagedAsync(skip, take);
        }

        /// <summary>
        /// Takes a module group and paging but no patient id; the next method adds a legacy patient
        /// id to the same query and pages the same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<PagedCollectionOfPatientSetup> PatientSetupsByModuleGroupGetPagedAsync(int moduleGroup, int skip, int take)
        {
            TADProxy.WriteDebugFile(nameof(PatientSetupsByModuleGroupGetPagedAsync));

            return await client.PatientSetupsByModuleGroupGetPagedAsync(moduleGroup, skip, take);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<PagedCollectionOfPatientSetup> PatientSetupsByLegacyIdAndModuleGroupGetPagedAsync(int legacyPatientId, int moduleGroup, int skip, int take)
        {
            TADProxy.WriteDebugFile(nameof(PatientSetupsByLegacyIdAndModuleGroupGetPagedAsync));

            return await client.PatientSetupsByLegacyIdAndModuleGroupGetPagedAsync(legacyPatientId, moduleGroup, skip, take);
        }

        /// <summary>
        /// Returns a single setup rather than a page, through the client method
        /// PatientSetupsByLegacyIdModuleIdGetAsync, whose name orders its parts differently from
        /// this wrapper's.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<PatientSetup> PatientSetupsGetByLegacyIdAndModuleIdAsync(int legacyId, int moduleId)
        {
            TADProxy.WriteDebugFile(nameof(PatientSetupsGetByLegacyIdAndModuleIdAsync));

            return await client.PatientSetupsByLegacyIdModuleIdGetAsync(legacyId, moduleId);
        }

        /// <summary>
        /// Setup create and update are both keyed by the legacy patient id; update also takes a
        /// module id, while create reads everything else from its request object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<PatientSetup> PatientSetupsPostCreateLegacyAsync(int legacyPatientId, CreatePatientSetupLegacyRequest request, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(PatientSetupsPostCreateLegacyAsync));

            return await client.PatientSetupsPostCreateLegacyAsync(legacyPatientId, request, x_Correlation_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<PatientSetup> PatientSetupsPutUpdateLegacyAsync(int legacyPatientId, int moduleId, UpdatePatientSetupLegacyRequest request, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(PatientSetupsPutUpdateLegacyAsync));

            return await client.PatientSetupsPutUpdateLegacyAsync(legacyPatientId, moduleId, request, x_Correlation_ID);
        }

        /// <summary>
        /// Reads user metadata by the legacy user id plus context and name strings; null or empty
        /// strings are not checked here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<UserMetadata> UserMetadatasLegacyGetByContextAndNameAsync(int legacyId, string context, string name)
        {
            TADProxy.WriteDebugFile(nameof(UserMetadatasLegacyGetByContextAndNameAsync));

            return await client.UserMetadatasLegacyGetByContextAndNameAsync(legacyId, context, name);
        }

        /// <summary>
        /// Delete, create and update of user metadata take the user's Guid, not the legacy int used
        /// for the read above, so a caller that holds only a legacy id must obtain the Guid before
        /// calling these.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task UserMetadataDeleteByIdAsync(Guid userId, Guid id, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(UserMetadataDeleteByIdAsync));

            await client.UserMetadataDeleteByIdAsync(userId, id, x_Correlation_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<UserMetadata> UserMetadataPostCreateAsync(Guid userId, CreateUserMetadataRequest data, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(UserMetadataPostCreateAsync));

            return await client.UserMetadataPostCreateAsync(userId, data, x_Correlation_ID);
        }

        /// <summary>
        /// Update needs both the user Guid and the metadata item's own Guid (id), plus the request
        /// body.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<UserMetadata> UserMetadataPutUpdateAsync(Guid userId, Guid id, UpdateUserMetadataRequest data, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(UserMetadataPutUpdateAsync));
            return await client.UserMetadataPutUpdateAsync(userId, id, data, x_Correlation_ID);
        }

        /// <summary>
        /// Finds a session from its legacy session id alone, with no patient id given.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Session> PatientSessionsGetByLegacySessionIdOnlyAsync(int legacySessionId)
        {
            TADProxy.WriteDebugFile(nameof(PatientSessionsGetByLegacySessionIdOnlyAsync));

            return await client.PatientSessionsGetByLegacySessionIdOnlyAsync(legacySessionId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<BesQueryReponse> WsiPostBesQueryRequestAsync(BesQueryRequest data, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(WsiPostBesQueryRequestAsync));

            return await client.WsiPostBesQueryRequestAsync(data, x_Correlation_ID);
        }

        /// <summary>
        /// Sessions of one legacy patient, a page at a time; session creation below takes the same
        /// legacy patient id together with a CreateSessionLegacyRequest.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<PagedCollectionOfSession> PatientSessionsLegacyGetPagedAsync(int legacyPatientId, int skip, int take)
        {
            TADProxy.WriteDebugFile(nameof(PatientSessionsLegacyGetPagedAsync));

            return await client.PatientSessionsLegacyGetPagedAsync(legacyPatientId, skip, take);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Session> PatientSessionsLegacyPostCreateAsync(int legacyPatientId, CreateSessionLegacyRequest createSession, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(PatientSessionsLegacyPostCreateAsync));

            return await client.PatientSessionsLegacyPostCreateAsync(legacyPatientId, createSession, x_Correlation_ID);
        }

        /// <summary>
        /// Paged actions of one session, which is chosen by its legacy session id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<PagedCollectionOfAction> ActionsForSessionByLegacySessionIdGetPagedAsync(int legacysessionId, int skip, int take)
        {
            TADProxy.WriteDebugFile(nameof(ActionsForSessionByLegacySessionIdGetPagedAsync));

            return await client.ActionsForSessionByLegacySessionIdGetPagedAsync(legacysessionId, skip, take);
        }

        /// <summary>
        /// Previews are read and deleted here by the legacy action id, while
        /// ActionPreviewPostCreateAsync and ActionPreviewGetByIdAsync take a Guid; this wrapper
        /// never converts between the two kinds of id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<ActionPreview> ActionPreviewGetByLegacyIdAsync(int legacyactionId)
        {
            TADProxy.WriteDebugFile(nameof(ActionPreviewGetByLegacyIdAsync));

            return await client.ActionPreviewGetByLegacyIdAsync(legacyactionId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task ActionPreviewDeleteByLegacyIdAsync(int legacyactionId, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(ActionPreviewDeleteByLegacyIdAsync));

            await client.ActionPreviewDeleteByLegacyIdAsync(legacyactionId, x_Correlation_ID);
        }

        /// <summary>
        /// Creates an action from a CreateActionLegacyRequest and returns the Action model the
        /// client produces for it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Action> ActionsPostCreateLegacyAsync(CreateActionLegacyRequest request, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(ActionsPostCreateLegacyAsync));

            return await client.ActionsPostCreateLegacyAsync(request, x_Correlation_ID);
        }

        /// <summary>
        /// The one preview write keyed by a Guid rather than a legacy id; actionId is forwarded
        /// with the request and correlation id unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<ActionPreview> ActionPreviewPostCreateAsync(Guid actionId, CreatePreviewRequest createActionPreview, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(ActionPreviewPostCreateAsync));

            return await client.ActionPreviewPostCreateAsync(actionId, createActionPreview, x_Correlation_ID);
        }

        /// <summary>
        /// Besides the request, takes an eTag string that is forwarded unchanged; no eTag is
        /// fetched, stored or checked here, so the caller has to supply it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Action> ActionPutUpdateLegacyAsync(int legacyActionId, UpdateActionLegacyRequest request, string eTag, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(ActionPutUpdateLegacyAsync));

            return await client.ActionPutUpdateLegacyAsync(legacyActionId, request, eTag, x_Correlation_ID);
        }

        /// <summary>
        /// The preview update, unlike the action update above, takes no eTag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<ActionPreview> ActionPreviewPutUpdateLegacyAsync(int legacyactionId, UpdatePreviewLegacyRequest updateActionPreview, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(ActionPreviewPutUpdateLegacyAsync));

            return await client.ActionPreviewPutUpdateLegacyAsync(legacyactionId, updateActionPreview, x_Correlation_ID);
        }

        /// <summary>
        /// Deletes return only a Task: on success the caller gets no value, and a failure surfaces
        /// only when the returned Task is awaited.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task PatientSetupsDeleteByLegacyIdAndModuleIdAsync(int legacyPatientId, int moduleId, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(PatientSetupsDeleteByLegacyIdAndModuleIdAsync));

            await client.PatientSetupsDeleteByLegacyIdAndModuleIdAsync(legacyPatientId, moduleId, x_Correlation_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task PatientSessionsDeleteByLegacyIdAsync(int legacySessionId, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(PatientSessionsDeleteByLegacyIdAsync));

            await client.PatientSessionsDeleteByLegacyIdAsync(legacySessionId, x_Correlation_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task ActionDeleteByLegacyIdAsync(int legacyActionId, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(ActionDeleteByLegacyIdAsync));

            await client.ActionDeleteByLegacyIdAsync(legacyActionId, x_Correlation_ID);
        }

        /// <summary>
        /// Actions of one module id, paged; no patient or session id is involved.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<PagedCollectionOfAction> ActionsForModuleGetPagedAsync(int moduleId, int skip, int take)
        {
            TADProxy.WriteDebugFile(nameof(ActionsForModuleGetPagedAsync));

            return await client.ActionsForModuleGetPagedAsync(moduleId, skip, take);
        }

        /// <summary>
        /// Metadata not tied to a user: found by context and name, or by Guid through
        /// MetadataGetByIdAsync, then changed or removed by its Guid in the methods that follow.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Metadata> MetadataGetByContextAndNameAsync(string context, string name)
        {
            TADProxy.WriteDebugFile(nameof(MetadataGetByContextAndNameAsync));

            return await client.MetadataGetByContextAndNameAsync(context, name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Metadata> MetadataPutUpdateAsync(Guid id, UpdateMetadataRequest data, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(MetadataPutUpdateAsync));

            return await client.MetadataPutUpdateAsync(id, data, x_Correlation_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Metadata> MetadataPostCreateAsync(CreateMetadataRequest data, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(MetadataPostCreateAsync));

            return await client.MetadataPostCreateAsync(data, x_Correlation_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task MetadataDeleteByIdAsync(Guid id, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(MetadataDeleteByIdAsync));

            await client.MetadataDeleteByIdAsync(id, x_Correlation_ID);
        }

        /// <summary>
        /// legacyIds is an IEnumerable passed on without being materialized, so a lazy sequence is
        /// enumerated by the client, if at all, not here; null is not checked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<PagedCollectionOfActionPreviewInfo> ActionPreviewInfosGetPagedAsync(IEnumerable<int> legacyIds, int skip, int take)
        {
            TADProxy.WriteDebugFile(nameof(ActionPreviewInfosGetPagedAsync));

            return await client.ActionPreviewInfosGetPagedAsync(legacyIds, skip, take);
        }

        /// <summary>
        /// Unbound actions are listed with no filter at all, only skip and take.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<PagedCollectionOfUnBoundAction> UnBoundActionsGetPagedAsync(int skip, int take)
        {
            TADProxy.WriteDebugFile(nameof(UnBoundActionsGetPagedAsync));

            return await client.UnBoundActionsGetPagedAsync(skip, take);
        }

        /// <summary>
        /// Read, delete and update of unbound actions are keyed by the legacy unbound action id;
        /// create takes only its request object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<UnBoundAction> UnBoundActionGetByLegacyIdOnlyAsync(int legacyUnBoundActionId)
        {
            TADProxy.WriteDebugFile(nameof(UnBoundActionGetByLegacyIdOnlyAsync));

            return await client.UnBoundActionGetByLegacyIdOnlyAsync(legacyUnBoundActionId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task UnBoundActionsDeleteByLegacyIdAsync(int legacyUnBoundActionId, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(UnBoundActionsDeleteByLegacyIdAsync));

            await client.UnBoundActionsDeleteByLegacyIdAsync(legacyUnBoundActionId, x_Correlation_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<UnBoundAction> UnBoundActionsPostCreateLegacyAsync(CreateUnBoundActionLegacyRequest request, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(UnBoundActionsPostCreateLegacyAsync));

            return await client.UnBoundActionsPostCreateLegacyAsync(request, x_Correlation_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<UnBoundAction> UnBoundActionPutUpdateLegacyAsync(int legacyUnboundActionId, UpdateUnBoundActionLegacyRequest request, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(UnBoundActionPutUpdateLegacyAsync));

            return await client.UnBoundActionPutUpdateLegacyAsync(legacyUnboundActionId, request, x_Correlation_ID);
        }

        /// <summary>
        /// Archiving posts with only the legacy action id and returns an Action;
        /// ActionArchivesGetPagedAsync and ActionArchivesDeleteByLegacyIdAsync below take the same
        /// legacy id, the first with paging.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Action> ActionArchivePostCreateLegacyAsync(int legacyActionId, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(ActionArchivePostCreateLegacyAsync));

            return await client.ActionArchivePostCreateLegacyAsync(legacyActionId, x_Correlation_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<PagedCollectionOfAction> ActionArchivesGetPagedAsync(int legacyActionId, int skip, int take)
        {
            TADProxy.WriteDebugFile(nameof(ActionArchivesGetPagedAsync));

            return await client.ActionArchivesGetPagedAsync(legacyActionId, skip, take);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task ActionArchivesDeleteByLegacyIdAsync(int legacyActionId, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(ActionArchivesDeleteByLegacyIdAsync));

            await client.ActionArchivesDeleteByLegacyIdAsync(legacyActionId, x_Correlation_ID);
        }

        /// <summary>
        /// Mirrors the three action archive calls for unbound actions, all keyed by the legacy
        /// unbound action id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<UnBoundAction> UnBoundActionArchivePostCreateLegacyAsync(int legacyUnBoundActionId, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(UnBoundActionArchivePostCreateLegacyAsync));

            return await client.UnBoundActionArchivePostCreateLegacyAsync(legacyUnBoundActionId, x_Correlation_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<PagedCollectionOfUnBoundAction> UnBoundActionArchivesGetPagedAsync(int legacyUnBoundActionId, int skip, int take)
        {
            TADProxy.WriteDebugFile(nameof(UnBoundActionArchivesGetPagedAsync));

            return await client.UnBoundActionArchivesGetPagedAsync(legacyUnBoundActionId, skip, take);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task UnBoundActionArchivesDeleteByLegacyIdAsync(int legacyUnBoundActionId, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(UnBoundActionArchivesDeleteByLegacyIdAsync));

            await client.UnBoundActionArchivesDeleteByLegacyIdAsync(legacyUnBoundActionId, x_Correlation_ID);
        }

        /// <summary>
        /// Deletes by legacy patient id, manufacturer code and identification string together; all
        /// three are forwarded, and none is validated here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task PatientIdentificationsDeleteByLegacyIdAndManufacturerCodeAsync(int legacyPatientId, int manufacturerCode, string identification, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(PatientIdentificationsDeleteByLegacyIdAndManufacturerCodeAsync));

            await client.PatientIdentificationsDeleteByLegacyIdAndManufacturerCodeAsync(legacyPatientId, manufacturerCode, identification, x_Correlation_ID);
        }

        /// <summary>
        /// Searches patients by manufacturer code and identification and returns a page, while the
        /// delete above uses the same code and identification together with a legacy patient id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<PagedCollectionOfPatient> PatientsGetListByManufacturerCodeAndIdentificationAsync(int manufacturerCode, string identification, int skip, int take)
        {
            TADProxy.WriteDebugFile(nameof(PatientsGetListByManufacturerCodeAndIdentificationAsync));

            return await client.PatientsGetListByManufacturerCodeAndIdentificationAsync(manufacturerCode, identification, skip, take);
        }

        /// <summary>
        /// Adding an identification needs the patient's Guid, not a legacy id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<PatientIdentification> PatientIdentificationsPostCreateAsync(Guid patientId, CreatePatientIdentificationRequest data, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(PatientIdentificationsPostCreateAsync));

            return await client.PatientIdentificationsPostCreateAsync(patientId, data, x_Correlation_ID);
        }

        /// <summary>
        /// Manufacturer by its integer code; ManufacturersGetByIdAsync below fetches by Guid
        /// instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Manufacturer> ManufacturersGetByCodeAsync(int code)
        {
            TADProxy.WriteDebugFile(nameof(ManufacturersGetByCodeAsync));

            return await client.ManufacturersGetByCodeAsync(code);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Manufacturer> ManufacturersGetByIdAsync(Guid manufacturerGuid)
        {
            TADProxy.WriteDebugFile(nameof(ManufacturersGetByIdAsync));
            return await client.ManufacturersGetByIdAsync(manufacturerGuid);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<UserAccount> UserAccountPostCreateAsync(CreateUserAccountRequest createUser, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(UserAccountPostCreateAsync));

            return await client.UserAccountPostCreateAsync(createUser, x_Correlation_ID);
        }

        /// <summary>
        /// Password reset takes its own request type and returns a PasswordResetResponse rather
        /// than the account.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<PasswordResetResponse> UserAccountsPostPasswordResetAsync(PasswordResetRequest resetRequest, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(UserAccountsPostPasswordResetAsync));

            return await client.UserAccountsPostPasswordResetAsync(resetRequest, x_Correlation_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<UserAccount> UserAccountPutUpdateAsync(Guid userAccountId, UpdateUserAccountRequest userAccountRequest, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(UserAccountPutUpdateAsync));

            return await client.UserAccountPutUpdateAsync(userAccountId, userAccountRequest, x_Correlation_ID);
        }

        /// <summary>
        /// Change-email, activate and deactivate return the client's bool as is; this wrapper gives
        /// no meaning to true or false and does not throw on false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<bool> UserAccountPostChangeEmailAsync(Guid userAccountId, ChangeEmailRequest changeEmailRequest, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(UserAccountPostChangeEmailAsync));
            return await client.UserAccountPostChangeEmailAsync(userAccountId, changeEmailRequest, x_Correlation_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<bool> UserAccountPutActivateAsync(Guid userAccountId, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(UserAccountPutActivateAsync));
            return await client.UserAccountPutActivateAsync(userAccountId, x_Correlation_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<bool> UserAccountPutDeActivateAsync(Guid userAccountId, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(UserAccountPutDeActivateAsync));
            return await client.UserAccountPutDeActivateAsync(userAccountId, x_Correlation_ID);
        }

        /// <summary>
        /// Role by NoahRoleId value; the next method instead gets a user's role from the legacy
        /// user account id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<UserRole> UserRoleGetByNoahRoleIdAsync(NoahRoleId noahRoleId)
        {
            TADProxy.WriteDebugFile(nameof(UserRoleGetByNoahRoleIdAsync));
            return await client.UserRoleGetByNoahRoleIdAsync(noahRoleId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<UserRole> UserUserRoleGetByLegacyIdAsync(int legacyUserAccountId)
        {
            TADProxy.WriteDebugFile(nameof(UserUserRoleGetByLegacyIdAsync));
            return await client.UserUserRoleGetByLegacyIdAsync(legacyUserAccountId);
        }

        /// <summary>
        /// searchMode is an int and body a raw string, both forwarded as is; the advanced search
        /// below takes a typed AdvancedSearchInput along with skip and take.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<PagedCollectionOfPatient> PatientsPostSearchAsync(int searchMode, string body, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(PatientsPostSearchAsync));

            return await client.PatientsPostSearchAsync(searchMode, body, x_Correlation_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<PagedCollectionOfPatient> PatientsPostAdvancedSearchPagedAsync(int skip, int take, AdvancedSearchInput body, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(PatientsPostAdvancedSearchPagedAsync));

            return await client.PatientsPostAdvancedSearchPagedAsync(skip, take, body, x_Correlation_ID);
        }

        /// <summary>
        /// Patient create takes no legacy id; updates come in two forms, by legacy id with an eTag
        /// or by Guid without one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Patient> PatientsPostCreateAsync(CreatePatientRequest createPatient, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(PatientsPostCreateAsync));

            return await client.PatientsPostCreateAsync(createPatient, x_Correlation_ID);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Patient> PatientsPutUpdateLegacyAsync(int legacyPatientId, UpdatePatientLegacyRequest request, string eTag, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(PatientsPutUpdateLegacyAsync));

            return await client.PatientsPutUpdateLegacyAsync(legacyPatientId, request, eTag, x_Correlation_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Patient> PatientsPutUpdateAsync(Guid patientId, UpdatePatientRequest request, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(PatientsPutUpdateAsync));

            return await client.PatientsPutUpdateAsync(patientId, request, x_Correlation_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task PatientsDeleteByLegacyIdAsync(int legacyPatientId, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(PatientsDeleteByLegacyIdAsync));

            await client.PatientsDeleteByLegacyIdAsync(legacyPatientId, x_Correlation_ID);
        }

        /// <summary>
        /// Patient comments are updated by legacy patient id with a request, and deleted by legacy
        /// patient id plus an integer format.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<PatientComment> PatientCommentsPutUpdateLegacyAsync(int legacyPatientId, PatientCommentLegacyRequest request, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(PatientCommentsPutUpdateLegacyAsync));

            return await client.PatientCommentsPutUpdateLegacyAsync(legacyPatientId, request, x_Correlation_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task PatientCommentDeleteByLegacyIdAndFormatAsync(int legacyPatientId, int format, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(PatientCommentDeleteByLegacyIdAndFormatAsync));

            await client.PatientCommentDeleteByLegacyIdAndFormatAsync(legacyPatientId, format, x_Correlation_ID);
        }

        /// <summary>
        /// Argument order matters: dataTypes comes after skip and take here, and as an IEnumerable
        /// it is passed on unmaterialized.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<PagedCollectionOfAction> ActionsForLegacyPatientAndDataTypesGetPagedAsync(int legacyPatientId, int skip, int take, IEnumerable<int> dataTypes)
        {
            TADProxy.WriteDebugFile(nameof(ActionsForLegacyPatientAndDataTypesGetPagedAsync));

            return await client.ActionsForLegacyPatientAndDataTypesGetPagedAsync(legacyPatientId, skip, take, dataTypes);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<ActionPreview> ActionPreviewGetByIdAsync(Guid actionId)
        {
            TADProxy.WriteDebugFile(nameof(ActionPreviewGetByIdAsync));

            return await client.ActionPreviewGetByIdAsync(actionId);
        }

        /// <summary>
        /// Setups of one legacy patient, paged; the identifications method below follows the same
        /// legacy id, skip and take shape.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<PagedCollectionOfPatientSetup> PatientSetupsLegacyGetPagedAsync(int legacyId, int skip, int take)
        {
            TADProxy.WriteDebugFile(nameof(PatientSetupsLegacyGetPagedAsync));

            return await client.PatientSetupsLegacyGetPagedAsync(legacyId, skip, take);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<PagedCollectionOfPatientIdentification> PatientIdentificationsLegacyGetPagedAsync(int legacyId, int skip, int take)
        {
            TADProxy.WriteDebugFile(nameof(PatientIdentificationsLegacyGetPagedAsync));

            return await client.PatientIdentificationsLegacyGetPagedAsync(legacyId, skip, take);
        }

        /// <summary>
        /// One fast-view configuration, chosen by its integer type id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<FastViewConfiguration> FastViewConfigurationGetByTypeIdAsync(int fastViewTypeId)
        {
            TADProxy.WriteDebugFile(nameof(FastViewConfigurationGetByTypeIdAsync));

            return await client.FastViewConfigurationGetByTypeIdAsync(fastViewTypeId);
        }

        /// <summary>
        /// Calls client.ManufacturerSetupsGetPagedAsync with only the code and keys: although the
        /// result is a paged collection, no skip or take is passed, and keys goes on
        /// unmaterialized.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<PagedCollectionOfManufacturerSetup> ManufacturerSetupsGetPagedByManufacturerCodeAndKeysAsync(int code, IEnumerable<string> keys)
        {
            TADProxy.WriteDebugFile(nameof(ManufacturerSetupsGetPagedByManufacturerCodeAndKeysAsync));

            return await client.ManufacturerSetupsGetPagedAsync(code, keys);
        }

        /// <summary>
        /// Returns the setup keys of a manufacturer code as a string array, which as an
        /// IEnumerable&lt;string&gt; fits the keys argument of the method above.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<string[]> ManufacturerSetupsKeysGetByCodeAsync(int code)
        {
            TADProxy.WriteDebugFile(nameof(ManufacturerSetupsKeysGetByCodeAsync));

            return await client.ManufacturerSetupsKeysGetByCodeAsync(code);
        }

        /// <summary>
        /// App permissions are listed by skip and take here and deleted by legacy id in the next
        /// method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<PagedCollectionOfAppPermission> AppPermissionsGetPagedAsync(int skip, int take)
        {
            TADProxy.WriteDebugFile(nameof(AppPermissionsGetPagedAsync));

            return await client.AppPermissionsGetPagedAsync(skip, take);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task AppPermissionDeleteByLegacyIdAsync(int legacyId, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(AppPermissionDeleteByLegacyIdAsync));

            await client.AppPermissionDeleteByLegacyIdAsync(legacyId, x_Correlation_ID);
        }

        /// <summary>
        /// Returns a plain int from the service rather than a model object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<int> NoahGlobalSettingsVersionGetAsync()
        {
            TADProxy.WriteDebugFile(nameof(NoahGlobalSettingsVersionGetAsync));

            return await client.NoahGlobalSettingsVersionGetAsync();
        }

        /// <summary>
        /// Named differently from the client call it wraps, client.VersionGetAsync, whose
        /// VersionInfo it returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<VersionInfo> GetCloudVersionInfoAsync()
        {
            TADProxy.WriteDebugFile(nameof(GetCloudVersionInfoAsync));

            return await client.VersionGetAsync();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<NoahBlobSizeLimits> NoahBlobSizeLimitsGetAsync()
        {
            TADProxy.WriteDebugFile(nameof(NoahBlobSizeLimitsGetAsync));

            return await client.NoahBlobSizeLimitsGetAsync();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Metadata> MetadataGetByIdAsync(Guid id)
        {
            TADProxy.WriteDebugFile(nameof(MetadataGetByIdAsync));

            return await client.MetadataGetByIdAsync(id);
        }

        /// <summary>
        /// The portals of the cloud; none is an empty collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<ICollection<PortalInfo>> PortalInfosGetAsync()
        {
            TADProxy.WriteDebugFile(nameof(PortalInfosGetAsync));

            // A null from PortalsGetAsync is replaced by an empty List<Portal> before mapping, so
            // ConvertAll is never called on null; since ConvertAll is a List<T> method, this line
            // relies on the client call yielding a List.
            var portals = await client.PortalsGetAsync() ?? new List<Portal>();
            // Each Portal becomes a PortalInfo holding only Name and Url, in the same order; two
            // portals give a two-element List<PortalInfo>, and zero portals or a null give an
            // empty one.
            return portals.ConvertAll(p => new PortalInfo { Name = p.Name, Url = p.Url });
        }

        /// <summary>
        /// The latest file of the type (Noah JSON or Noah DTA), or null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async Task<NoahGlobalFiles> GetLatestNoahGlobalFilesAsync(NoahGlobalFilesType fileType)
        {
            TADProxy.WriteDebugFile(nameof(GetLatestNoahGlobalFilesAsync));

            // The enum is passed as its underlying integer value, because the client call takes
            // the file type as an int.
            NoahGlobalFile file = await client.NoahGlobalFileGetLatestAsync((int)fileType);
            // FileType comes from the argument, not the response, while Version and Data come from
            // the returned file; a null file yields null rather than an object with empty fields.
            return file == null ? null : new NoahGlobalFiles { FileType = fileType, Version = file.Version, Data = file.Data };
        }

        /// <summary>
        /// Posts an ActivityLogRecord and returns an ActivityLogRecord: the same model type goes in
        /// and comes out.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<ActivityLogRecord> ActivityLogsPostCreateAsync(ActivityLogRecord logRequest, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(ActivityLogsPostCreateAsync));

            return await client.ActivityLogsPostCreateAsync(logRequest, x_Correlation_ID);
        }

        /// <summary>
        /// The event subscription types are written fully qualified because their namespace is not
        /// among this file's usings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Noah.Cloud.App.Public.Model.Events.EventSubscription> EventSubscriptionsPostCreateAsync(Noah.Cloud.App.Public.Model.Events.CreateEventSubscriptionRequest data, string x_Correlation_ID = "")
        {
            TADProxy.WriteDebugFile(nameof(EventSubscriptionsPostCreateAsync));

            return await client.EventSubscriptionsPostCreateAsync(data, x_Correlation_ID);
        }

        /// <summary>
        /// Takes no arguments and sends no correlation id; only the debug write happens here before
        /// the client call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task LogOffOnThisDeviceAsync()
        {
            TADProxy.WriteDebugFile(nameof(LogOffOnThisDeviceAsync));

            await client.LogOffOnThisDeviceAsync();
        }

    }
}
