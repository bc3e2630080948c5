/*
 * Wraps an HttpClient, whose base address and sign-in handlers are set by the code that builds it,
 * with one typed method per route of a REST API. Each public method builds a relative route and
 * passes it to GetAsync, PostAsync, PutAsync or DeleteAsync, all of which call SendAsync. Routes
 * carry a legacy integer id or a Guid in the path, and list routes carry paging as skip and take
 * in the query. SendAsync serializes the body as JSON, adds the optional headers, sends the
 * request and turns the JSON answer into the requested type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Noah.Cloud.App.ApiClient.Exceptions;
using Noah.Cloud.App.Public.Model;
using Noah.Cloud.App.Public.Model.AdvancedSearch;
using Noah.Cloud.Common.Public.Model;
using Action = Noah.Cloud.App.Public.Model.Action;

namespace Noah.Cloud.App.ApiClient
{
    /// <summary>
    /// Client of the Noah cloud app REST API (JSON). A GET of something that does not exist
    /// returns null; any other answer that is not a success throws a NoahHttpException. The
    /// correlation id, when given, travels in the X-Correlation-ID header.
    /// </summary>
    public class NoahCloudAppApiClient
    {
        /// <summary>
        /// Shared by every call. This class never disposes it, so the code that supplies it
        /// controls its lifetime.
        /// </summary>
        private readonly HttpClient http;

        public NoahCloudAppApiClient(HttpClient httpClient)
        {
            http = httpClient;
        }

        #region requests

        /// <summary>
        /// Returns default(T) in two cases: a GET answered with 404, and a success with an empty
        /// body, for example a 204. For T of bool or int, an empty body gives false or 0 rather
        /// than null. The body is read before the status is checked, so the exception carries the
        /// server's error text.
        /// </summary>
        private async Task<T> SendAsync<T>(HttpMethod method, string route, object body, string correlationId, string eTag = null)
        {
            using (var request = new HttpRequestMessage(method, route))
            {
                if (body != null)
                {
                    // A string body is sent unchanged, as JSON text that is already complete. Any
                    // other object is serialized with Json.NET's default settings, so an empty new
                    // object() becomes {}.
                    request.Content = new StringContent(body as string ?? JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                }
                if (!string.IsNullOrEmpty(correlationId))
                {
                    // Skipped when the id is null or empty, so such calls send no X-Correlation-ID
                    // header.
                    request.Headers.Add("X-Correlation-ID", correlationId);
                }
                if (!string.IsNullOrEmpty(eTag))
                {
                    // TryAddWithoutValidation sends the ETag exactly as given, quotes included. A
                    // server that uses If-Match can refuse the write with 412 when the resource
                    // has changed, and that refusal reaches the caller as a NoahHttpException.
                    request.Headers.TryAddWithoutValidation("If-Match", eTag);
                }
                // ConfigureAwait(false) lets the rest of the method run on any thread pool thread.
                // Callers that block on the task from a UI or ASP.NET synchronization context
                // therefore do not deadlock on these awaits.
                using (HttpResponseMessage response = await http.SendAsync(request).ConfigureAwait(false))
                {
                    string content = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // Only GET turns 404 into null. A 404 from POST, PUT or DELETE throws like any
                    // other failure, so deleting something that is missing reports an error.
                    if (method == HttpMethod.Get && response.StatusCode == HttpStatusCode.NotFound)
                    {
                        return default(T);
                    }
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new NoahHttpException(response.StatusCode, content);
                    }
                    // Json.NET maps the JSON to T. For DeleteAsync, T is object and the result is
                    // discarded.
                    return string.IsNullOrEmpty(content) ? default(T) : JsonConvert.DeserializeObject<T>(content);
                }
            }
        }

        private Task<T> GetAsync<T>(string route) => SendAsync<T>(HttpMethod.Get, route, null, null);

        /// <summary>
        /// A null body is replaced by an empty object, so POST and PUT always send {} with a JSON
        /// content type rather than no content.
        /// </summary>
        private Task<T> PostAsync<T>(string route, object body, string correlationId) => SendAsync<T>(HttpMethod.Post, route, body ?? new object(), correlationId);

        private Task<T> PutAsync<T>(string route, object body, string correlationId, string eTag = null) => SendAsync<T>(HttpMethod.Put, route, body ?? new object(), correlationId, eTag);

        /// <summary>
        /// DELETE sends no body, and whatever the server answers is parsed as object and dropped.
        /// </summary>
        private Task DeleteAsync(string route, string correlationId) => SendAsync<object>(HttpMethod.Delete, route, null, correlationId);

        /// <summary>
        /// Escapes one path segment or query value: "a b/c" becomes a%20b%2Fc. Null becomes an
        /// empty string, which leaves an empty path segment, that is a double slash, in routes that
        /// put the value in the path.
        /// </summary>
        private static string Esc(string value) => Uri.EscapeDataString(value ?? "");

        /// <summary>
        /// Repeats the name for each value: dataTypes with 1 and 129 gives
        /// dataTypes=1&amp;dataTypes=129. Null or no values give an empty string, and the routes
        /// that append the result then end in &amp;.
        /// </summary>
        private static string Ids(string name, IEnumerable<int> values) => string.Join("&", (values ?? Enumerable.Empty<int>()).Select(v => $"{name}={v}"));

        #endregion

        #region patients

        /// <summary>
        /// Patients are addressed either by the legacy integer id under patients/legacy/ or by the
        /// Guid under patients/.
        /// </summary>
        public Task<Patient> PatientGetByLegacyIdAsync(int legacyPatientId) => GetAsync<Patient>($"patients/legacy/{legacyPatientId}");
        public Task<Patient> PatientsGetByIdAsync(Guid patientId) => GetAsync<Patient>($"patients/{patientId}");
        public Task<Patient> PatientsPostCreateAsync(CreatePatientRequest createPatient, string x_Correlation_ID) => PostAsync<Patient>("patients", createPatient, x_Correlation_ID);
        /// <summary>
        /// The eTag is sent as If-Match, so this update is conditional. The update by Guid below
        /// sends no If-Match header.
        /// </summary>
        public Task<Patient> PatientsPutUpdateLegacyAsync(int legacyPatientId, UpdatePatientLegacyRequest request, string eTag, string x_Correlation_ID) => PutAsync<Patient>($"patients/legacy/{legacyPatientId}", request, x_Correlation_ID, eTag);
        public Task<Patient> PatientsPutUpdateAsync(Guid patientId, UpdatePatientRequest request, string x_Correlation_ID) => PutAsync<Patient>($"patients/{patientId}", request, x_Correlation_ID);
        public Task PatientsDeleteByLegacyIdAsync(int legacyPatientId, string x_Correlation_ID) => DeleteAsync($"patients/legacy/{legacyPatientId}", x_Correlation_ID);
        /// <summary>
        /// Because body is a string, SerializeObject turns it into a JSON string literal, with
        /// quotes and escapes added, and SendAsync sends that literal as it is. The server
        /// therefore receives "Smith", quotes included, not the bare text Smith.
        /// </summary>
        public Task<PagedCollectionOfPatient> PatientsPostSearchAsync(int searchMode, string body, string x_Correlation_ID) => PostAsync<PagedCollectionOfPatient>($"patients/search?searchMode={searchMode}", JsonConvert.SerializeObject(body), x_Correlation_ID);
        /// <summary>
        /// Paging works by offset: page 3 with 20 per page is skip 40, take 20.
        /// </summary>
        public Task<PagedCollectionOfPatient> PatientsPostAdvancedSearchPagedAsync(int skip, int take, AdvancedSearchInput body, string x_Correlation_ID) => PostAsync<PagedCollectionOfPatient>($"patients/advancedSearch?skip={skip}&take={take}", body, x_Correlation_ID);
        /// <summary>
        /// Only identification is escaped, because it is the only free text in the query.
        /// </summary>
        public Task<PagedCollectionOfPatient> PatientsGetListByManufacturerCodeAndIdentificationAsync(int manufacturerCode, string identification, int skip, int take) => GetAsync<PagedCollectionOfPatient>($"patients?manufacturerCode={manufacturerCode}&identification={Esc(identification)}&skip={skip}&take={take}");
        public Task<PatientIdentification> PatientIdentificationsPostCreateAsync(Guid patientId, CreatePatientIdentificationRequest data, string x_Correlation_ID) => PostAsync<PatientIdentification>($"patients/{patientId}/identifications", data, x_Correlation_ID);
        public Task<PagedCollectionOfPatientIdentification> PatientIdentificationsLegacyGetPagedAsync(int legacyId, int skip, int take) => GetAsync<PagedCollectionOfPatientIdentification>($"patients/legacy/{legacyId}/identifications?skip={skip}&take={take}");
        public Task PatientIdentificationsDeleteByLegacyIdAndManufacturerCodeAsync(int legacyPatientId, int manufacturerCode, string identification, string x_Correlation_ID) => DeleteAsync($"patients/legacy/{legacyPatientId}/identifications/{manufacturerCode}?identification={Esc(identification)}", x_Correlation_ID);
        /// <summary>
        /// context and name are escaped as separate path segments, so a slash inside either one
        /// stays part of the value instead of adding a segment.
        /// </summary>
        public Task<PatientMetadata> PatientMetadatasLegacyGetByContextAndNameAsync(int legacyId, string context, string name) => GetAsync<PatientMetadata>($"patients/legacy/{legacyId}/metadata/{Esc(context)}/{Esc(name)}");
        public Task<PatientMetadata> PatientMetadatasPostCreateAsync(Guid patientId, CreatePatientMetadataRequest data, string x_Correlation_ID) => PostAsync<PatientMetadata>($"patients/{patientId}/metadata", data, x_Correlation_ID);
        public Task<PatientMetadata> PatientMetadatasPutUpdateAsync(Guid patientId, Guid id, UpdatePatientMetadataRequest data, string x_Correlation_ID) => PutAsync<PatientMetadata>($"patients/{patientId}/metadata/{id}", data, x_Correlation_ID);
        /// <summary>
        /// Sends no If-Match header, unlike PatientsPutUpdateLegacyAsync.
        /// </summary>
        public Task<PatientComment> PatientCommentsPutUpdateLegacyAsync(int legacyPatientId, PatientCommentLegacyRequest request, string x_Correlation_ID) => PutAsync<PatientComment>($"patients/legacy/{legacyPatientId}/comments", request, x_Correlation_ID);
        public Task PatientCommentDeleteByLegacyIdAndFormatAsync(int legacyPatientId, int format, string x_Correlation_ID) => DeleteAsync($"patients/legacy/{legacyPatientId}/comments/{format}", x_Correlation_ID);

        #endregion

        #region setups

        /// <summary>
        /// Setups are listed across all patients by module group, or for one legacy patient with or
        /// without the group filter in the two methods below.
        /// </summary>
        public Task<PagedCollectionOfPatientSetup> PatientSetupsByModuleGroupGetPagedAsync(int moduleGroup, int skip, int take) => GetAsync<PagedCollectionOfPatientSetup>($"setups?moduleGroup={moduleGroup}&skip={skip}&take={take}");
        public Task<PagedCollectionOfPatientSetup> PatientSetupsByLegacyIdAndModuleGroupGetPagedAsync(int legacyPatientId, int moduleGroup, int skip, int take) => GetAsync<PagedCollectionOfPatientSetup>($"patients/legacy/{legacyPatientId}/setups?moduleGroup={moduleGroup}&skip={skip}&take={take}");
        public Task<PagedCollectionOfPatientSetup> PatientSetupsLegacyGetPagedAsync(int legacyId, int skip, int take) => GetAsync<PagedCollectionOfPatientSetup>($"patients/legacy/{legacyId}/setups?skip={skip}&take={take}");
        /// <summary>
        /// A setup that is missing gives null, as every GET answered with 404 does, so callers can
        /// test for it without catching an exception.
        /// </summary>
        public Task<PatientSetup> PatientSetupsByLegacyIdModuleIdGetAsync(int legacyId, int moduleId) => GetAsync<PatientSetup>($"patients/legacy/{legacyId}/setups/{moduleId}");
        public Task<PatientSetup> PatientSetupsPostCreateLegacyAsync(int legacyPatientId, CreatePatientSetupLegacyRequest request, string x_Correlation_ID) => PostAsync<PatientSetup>($"patients/legacy/{legacyPatientId}/setups", request, x_Correlation_ID);
        public Task<PatientSetup> PatientSetupsPutUpdateLegacyAsync(int legacyPatientId, int moduleId, UpdatePatientSetupLegacyRequest request, string x_Correlation_ID) => PutAsync<PatientSetup>($"patients/legacy/{legacyPatientId}/setups/{moduleId}", request, x_Correlation_ID);
        public Task PatientSetupsDeleteByLegacyIdAndModuleIdAsync(int legacyPatientId, int moduleId, string x_Correlation_ID) => DeleteAsync($"patients/legacy/{legacyPatientId}/setups/{moduleId}", x_Correlation_ID);

        #endregion

        #region sessions

        /// <summary>
        /// A session is fetched by its own id under sessions/, but sessions are listed and created
        /// under the owning legacy patient.
        /// </summary>
        public Task<Session> PatientSessionsGetByLegacySessionIdOnlyAsync(int legacySessionId) => GetAsync<Session>($"sessions/legacy/{legacySessionId}");
        public Task<PagedCollectionOfSession> PatientSessionsLegacyGetPagedAsync(int legacyPatientId, int skip, int take) => GetAsync<PagedCollectionOfSession>($"patients/legacy/{legacyPatientId}/sessions?skip={skip}&take={take}");
        public Task<Session> PatientSessionsLegacyPostCreateAsync(int legacyPatientId, CreateSessionLegacyRequest createSession, string x_Correlation_ID) => PostAsync<Session>($"patients/legacy/{legacyPatientId}/sessions", createSession, x_Correlation_ID);
        public Task<Session> PatientSessionsGetByIdOnlyAsync(Guid sessionId) => GetAsync<Session>($"sessions/{sessionId}");
        public Task PatientSessionsDeleteByLegacyIdAsync(int legacySessionId, string x_Correlation_ID) => DeleteAsync($"sessions/legacy/{legacySessionId}", x_Correlation_ID);

        #endregion

        #region actions

        /// <summary>
        /// Actions follow the same pattern as patients: the legacy id under actions/legacy/ or the
        /// Guid under actions/.
        /// </summary>
        public Task<Action> ActionGetByLegacyActionIdAsync(int legacyActionId) => GetAsync<Action>($"actions/legacy/{legacyActionId}");
        public Task<Action> ActionGetByIdOnlyAsync(Guid actionId) => GetAsync<Action>($"actions/{actionId}");
        public Task<Action> ActionsPostCreateLegacyAsync(CreateActionLegacyRequest request, string x_Correlation_ID) => PostAsync<Action>("actions/legacy", request, x_Correlation_ID);
        /// <summary>
        /// Conditional through If-Match, like the legacy patient update.
        /// </summary>
        public Task<Action> ActionPutUpdateLegacyAsync(int legacyActionId, UpdateActionLegacyRequest request, string eTag, string x_Correlation_ID) => PutAsync<Action>($"actions/legacy/{legacyActionId}", request, x_Correlation_ID, eTag);
        public Task ActionDeleteByLegacyIdAsync(int legacyActionId, string x_Correlation_ID) => DeleteAsync($"actions/legacy/{legacyActionId}", x_Correlation_ID);
        public Task<PagedCollectionOfAction> ActionsForSessionByLegacySessionIdGetPagedAsync(int legacysessionId, int skip, int take) => GetAsync<PagedCollectionOfAction>($"sessions/legacy/{legacysessionId}/actions?skip={skip}&take={take}");
        public Task<PagedCollectionOfAction> ActionsForModuleGetPagedAsync(int moduleId, int skip, int take) => GetAsync<PagedCollectionOfAction>($"actions?moduleId={moduleId}&skip={skip}&take={take}");
        /// <summary>
        /// dataTypes are data type codes, such as 1 for notes and 129 for laboratory data in
        /// Constants, sent as repeated query keys.
        /// </summary>
        public Task<PagedCollectionOfAction> ActionsForLegacyPatientAndDataTypesGetPagedAsync(int legacyPatientId, int skip, int take, IEnumerable<int> dataTypes) => GetAsync<PagedCollectionOfAction>($"patients/legacy/{legacyPatientId}/actions?skip={skip}&take={take}&{Ids("dataTypes", dataTypes)}");
        public Task<ActionPreview> ActionPreviewGetByLegacyIdAsync(int legacyactionId) => GetAsync<ActionPreview>($"actions/legacy/{legacyactionId}/actionPreview");
        public Task<ActionPreview> ActionPreviewGetByIdAsync(Guid actionId) => GetAsync<ActionPreview>($"actions/{actionId}/actionPreview");
        public Task<ActionPreview> ActionPreviewPostCreateAsync(Guid actionId, CreatePreviewRequest createActionPreview, string x_Correlation_ID) => PostAsync<ActionPreview>($"actions/{actionId}/actionPreview", createActionPreview, x_Correlation_ID);
        public Task<ActionPreview> ActionPreviewPutUpdateLegacyAsync(int legacyactionId, UpdatePreviewLegacyRequest updateActionPreview, string x_Correlation_ID) => PutAsync<ActionPreview>($"actions/legacy/{legacyactionId}/actionPreview", updateActionPreview, x_Correlation_ID);
        public Task ActionPreviewDeleteByLegacyIdAsync(int legacyactionId, string x_Correlation_ID) => DeleteAsync($"actions/legacy/{legacyactionId}/actionPreview", x_Correlation_ID);
        public Task<FastViewConfiguration> FastViewConfigurationGetByTypeIdAsync(int fastViewTypeId) => GetAsync<FastViewConfiguration>($"fastViewConfigurations/{fastViewTypeId}");
        /// <summary>
        /// Asks for the previews of several actions in one request, with one legacyIds key per id.
        /// </summary>
        public Task<PagedCollectionOfActionPreviewInfo> ActionPreviewInfosGetPagedAsync(IEnumerable<int> legacyIds, int skip, int take) => GetAsync<PagedCollectionOfActionPreviewInfo>($"actions/actionPreviews?skip={skip}&take={take}&{Ids("legacyIds", legacyIds)}");

        /// <summary>
        /// Unbound actions have their own routes under actions/unbound, with the same legacy-id
        /// pattern as bound actions.
        /// </summary>
        public Task<PagedCollectionOfUnBoundAction> UnBoundActionsGetPagedAsync(int skip, int take) => GetAsync<PagedCollectionOfUnBoundAction>($"actions/unbound?skip={skip}&take={take}");
        public Task<UnBoundAction> UnBoundActionGetByLegacyIdOnlyAsync(int legacyUnBoundActionId) => GetAsync<UnBoundAction>($"actions/unbound/legacy/{legacyUnBoundActionId}");
        public Task<UnBoundAction> UnBoundActionsPostCreateLegacyAsync(CreateUnBoundActionLegacyRequest request, string x_Correlation_ID) => PostAsync<UnBoundAction>("actions/unbound/legacy", request, x_Correlation_ID);
        public Task<UnBoundAction> UnBoundActionPutUpdateLegacyAsync(int legacyUnboundActionId, UpdateUnBoundActionLegacyRequest request, string x_Correlation_ID) => PutAsync<UnBoundAction>($"actions/unbound/legacy/{legacyUnboundActionId}", request, x_Correlation_ID);
        public Task UnBoundActionsDeleteByLegacyIdAsync(int legacyUnBoundActionId, string x_Correlation_ID) => DeleteAsync($"actions/unbound/legacy/{legacyUnBoundActionId}", x_Correlation_ID);

        // An archive keeps copies of an action (or unbound action) as it was, each under its own legacy id.
        public Task<Action> ActionArchivePostCreateLegacyAsync(int legacyActionId, string x_Correlation_ID) => PostAsync<Action>($"actions/legacy/{legacyActionId}/archive", null, x_Correlation_ID);
        /// <summary>
        /// The segment archived lists the stored copies, while archive, used by the POST above,
        /// makes a new copy. The two routes differ only in that segment.
        /// </summary>
        public Task<PagedCollectionOfAction> ActionArchivesGetPagedAsync(int legacyActionId, int skip, int take) => GetAsync<PagedCollectionOfAction>($"actions/legacy/{legacyActionId}/archived?skip={skip}&take={take}");
        public Task ActionArchivesDeleteByLegacyIdAsync(int legacyActionId, string x_Correlation_ID) => DeleteAsync($"actions/legacy/{legacyActionId}/archived", x_Correlation_ID);
        /// <summary>
        /// The null body is sent as {} by PostAsync.
        /// </summary>
        public Task<UnBoundAction> UnBoundActionArchivePostCreateLegacyAsync(int legacyUnBoundActionId, string x_Correlation_ID) => PostAsync<UnBoundAction>($"actions/unbound/legacy/{legacyUnBoundActionId}/archive", null, x_Correlation_ID);
        public Task<PagedCollectionOfUnBoundAction> UnBoundActionArchivesGetPagedAsync(int legacyUnBoundActionId, int skip, int take) => GetAsync<PagedCollectionOfUnBoundAction>($"actions/unbound/legacy/{legacyUnBoundActionId}/archived?skip={skip}&take={take}");
        public Task UnBoundActionArchivesDeleteByLegacyIdAsync(int legacyUnBoundActionId, string x_Correlation_ID) => DeleteAsync($"actions/unbound/legacy/{legacyUnBoundActionId}/archived", x_Correlation_ID);

        #endregion

        #region users

        public Task<UserAccount> UserAccountsGetSelfAsync() => GetAsync<UserAccount>("users/self");
        public Task<UserAccount> UserAccountsGetByLegacyIdAsync(int legacyUserAccountId) => GetAsync<UserAccount>($"users/legacy/{legacyUserAccountId}");
        /// <summary>
        /// Raw offset paging. GetUsersAsync below turns page 3 with 50 per page into skip 100, take
        /// 50.
        /// </summary>
        public Task<PagedCollectionOfUserAccount> UserAccountsGetPagedAsync(int skip, int take) => GetAsync<PagedCollectionOfUserAccount>($"users?skip={skip}&take={take}");

        /// <summary>
        /// The users page by page; page is 1-based.
        /// </summary>
        public Task<PagedCollectionOfUserAccount> GetUsersAsync(int page, int pageSize) => UserAccountsGetPagedAsync((page - 1) * pageSize, pageSize);

        public Task<UserAccount> UserAccountPostCreateAsync(CreateUserAccountRequest createUser, string x_Correlation_ID) => PostAsync<UserAccount>("users", createUser, x_Correlation_ID);
        public Task<UserAccount> UserAccountPutUpdateAsync(Guid userAccountId, UpdateUserAccountRequest userAccountRequest, string x_Correlation_ID) => PutAsync<UserAccount>($"users/{userAccountId}", userAccountRequest, x_Correlation_ID);
        /// <summary>
        /// Because T is bool, a success with an empty body gives false, as SendAsync returns
        /// default(T) when there is no content.
        /// </summary>
        public Task<bool> UserAccountPostChangeEmailAsync(Guid userAccountId, ChangeEmailRequest changeEmailRequest, string x_Correlation_ID) => PostAsync<bool>($"users/{userAccountId}/changeEmail", changeEmailRequest, x_Correlation_ID);
        /// <summary>
        /// Activate and deactivate are PUTs without data, so the body sent is {}.
        /// </summary>
        public Task<bool> UserAccountPutActivateAsync(Guid userAccountId, string x_Correlation_ID) => PutAsync<bool>($"users/{userAccountId}/activate", null, x_Correlation_ID);
        public Task<bool> UserAccountPutDeActivateAsync(Guid userAccountId, string x_Correlation_ID) => PutAsync<bool>($"users/{userAccountId}/deactivate", null, x_Correlation_ID);
        public Task<PasswordResetResponse> UserAccountsPostPasswordResetAsync(PasswordResetRequest resetRequest, string x_Correlation_ID) => PostAsync<PasswordResetResponse>("users/passwordReset", resetRequest, x_Correlation_ID);
        /// <summary>
        /// The enum value's number forms the path segment, e.g. userRoles/2 for the member whose
        /// value is 2.
        /// </summary>
        public Task<UserRole> UserRoleGetByNoahRoleIdAsync(NoahRoleId noahRoleId) => GetAsync<UserRole>($"userRoles/{(int)noahRoleId}");
        public Task<UserRole> UserUserRoleGetByLegacyIdAsync(int legacyUserAccountId) => GetAsync<UserRole>($"users/legacy/{legacyUserAccountId}/userRole");

        /// <summary>
        /// context and name are escaped as in the patient metadata route.
        /// </summary>
        public Task<UserMetadata> UserMetadatasLegacyGetByContextAndNameAsync(int legacyId, string context, string name) => GetAsync<UserMetadata>($"users/legacy/{legacyId}/metadata/{Esc(context)}/{Esc(name)}");
        public Task<UserMetadata> UserMetadataPostCreateAsync(Guid userId, CreateUserMetadataRequest data, string x_Correlation_ID) => PostAsync<UserMetadata>($"users/{userId}/metadata", data, x_Correlation_ID);
        public Task<UserMetadata> UserMetadataPutUpdateAsync(Guid userId, Guid id, UpdateUserMetadataRequest data, string x_Correlation_ID) => PutAsync<UserMetadata>($"users/{userId}/metadata/{id}", data, x_Correlation_ID);
        /// <summary>
        /// A metadata delete takes both the user's Guid and the entry's Guid.
        /// </summary>
        public Task UserMetadataDeleteByIdAsync(Guid userId, Guid id, string x_Correlation_ID) => DeleteAsync($"users/{userId}/metadata/{id}", x_Correlation_ID);

        #endregion

        #region tenant

        /// <summary>
        /// Tenant metadata uses the same context/name pattern as patient and user metadata, but
        /// without an owner segment.
        /// </summary>
        public Task<Metadata> MetadataGetByContextAndNameAsync(string context, string name) => GetAsync<Metadata>($"metadata/{Esc(context)}/{Esc(name)}");
        public Task<Metadata> MetadataPostCreateAsync(CreateMetadataRequest data, string x_Correlation_ID) => PostAsync<Metadata>("metadata", data, x_Correlation_ID);
        public Task<Metadata> MetadataPutUpdateAsync(Guid id, UpdateMetadataRequest data, string x_Correlation_ID) => PutAsync<Metadata>($"metadata/{id}", data, x_Correlation_ID);
        public Task MetadataDeleteByIdAsync(Guid id, string x_Correlation_ID) => DeleteAsync($"metadata/{id}", x_Correlation_ID);
        public Task<Manufacturer> ManufacturersGetByCodeAsync(int code) => GetAsync<Manufacturer>($"manufacturers/code/{code}");
        public Task<Manufacturer> ManufacturersGetByIdAsync(Guid manufacturerGuid) => GetAsync<Manufacturer>($"manufacturers/id/{manufacturerGuid}");
        /// <summary>
        /// Returns a plain Task, and any body in the answer is discarded.
        /// </summary>
        public Task ExternalEventPostCreateAsync(ExternalEventRequest request, string x_Correlation_ID) => PostAsync<object>("externalEvents", request, x_Correlation_ID);
        public Task<Metadata> MetadataGetByIdAsync(Guid id) => GetAsync<Metadata>($"metadata/{id}");
        /// <summary>
        /// Because T is int, a 404 or an empty body gives 0.
        /// </summary>
        public Task<int> NoahGlobalSettingsVersionGetAsync() => GetAsync<int>("noahGlobalSettings/version");
        public Task<PagedCollectionOfGlobalListItem> GlobalListGetPagedAsync(string list, int skip, int take) => GetAsync<PagedCollectionOfGlobalListItem>($"noahGlobalSettings/{list}?skip={skip}&take={take}");
        /// <summary>
        /// Returns null when the GET is answered with 404.
        /// </summary>
        public Task<NoahGlobalFile> NoahGlobalFileGetLatestAsync(int fileType) => GetAsync<NoahGlobalFile>($"noahGlobalFiles/{fileType}/latest");
        public Task<VersionInfo> VersionGetAsync() => GetAsync<VersionInfo>("version");
        public Task<NoahBlobSizeLimits> NoahBlobSizeLimitsGetAsync() => GetAsync<NoahBlobSizeLimits>("configuration/blobSizeLimits");
        /// <summary>
        /// A 404 gives null here, not an empty list.
        /// </summary>
        public Task<List<Portal>> PortalsGetAsync() => GetAsync<List<Portal>>("portals");
        public Task<ActivityLogRecord> ActivityLogsPostCreateAsync(ActivityLogRecord record, string x_Correlation_ID) => PostAsync<ActivityLogRecord>("activityLogs", record, x_Correlation_ID);
        public Task<int> ActivityLogCapabilitiesGetAsync() => GetAsync<int>("activityLogs/capabilities");
        /// <summary>
        /// Calls PostAsync with a null body and no correlation id, so it sends {} and no
        /// X-Correlation-ID header.
        /// </summary>
        public Task LogOffOnThisDeviceAsync() => PostAsync<object>("connect/logoff", null, null);
        public Task<bool> UserAccountsPostValidateLoginAsync(ValidateLoginRequest request, string x_Correlation_ID) => PostAsync<bool>("users/validateLogin", request, x_Correlation_ID);
        /// <summary>
        /// search is escaped, and a null value becomes search= with an empty value.
        /// </summary>
        public Task<PagedCollectionOfConfigurationEntry> ConfigurationsGetPagedAsync(string search, int skip, int take) => GetAsync<PagedCollectionOfConfigurationEntry>($"configurations?search={Esc(search)}&skip={skip}&take={take}");
        public Task<ConfigurationEntry> ConfigurationsPostCreateAsync(CreateConfigurationRequest request, string x_Correlation_ID) => PostAsync<ConfigurationEntry>("configurations", request, x_Correlation_ID);
        /// <summary>
        /// The key travels escaped in the query rather than in the path.
        /// </summary>
        public Task ConfigurationsDeleteByKeyAsync(string key, string x_Correlation_ID) => DeleteAsync($"configurations?key={Esc(key)}", x_Correlation_ID);
        /// <summary>
        /// Adds keys=... once per key, each key escaped. With null or no keys, the route ends in
        /// setups? with an empty query.
        /// </summary>
        public Task<PagedCollectionOfManufacturerSetup> ManufacturerSetupsGetPagedAsync(int code, IEnumerable<string> keys) => GetAsync<PagedCollectionOfManufacturerSetup>($"manufacturers/code/{code}/setups?" + string.Join("&", (keys ?? Enumerable.Empty<string>()).Select(k => "keys=" + Esc(k))));
        public Task<string[]> ManufacturerSetupsKeysGetByCodeAsync(int code) => GetAsync<string[]>($"manufacturers/code/{code}/setups/keys");
        /// <summary>
        /// The path carries no setup id: the manufacturer code alone selects the target, and the
        /// request body carries the rest.
        /// </summary>
        public Task<ManufacturerSetup> ManufacturerSetupsPutAsync(int code, CreateManufacturerSetupRequest request, string x_Correlation_ID) => PutAsync<ManufacturerSetup>($"manufacturers/code/{code}/setups", request, x_Correlation_ID);
        public Task<PagedCollectionOfAppPermission> AppPermissionsGetPagedAsync(int skip, int take) => GetAsync<PagedCollectionOfAppPermission>($"appPermissions?skip={skip}&take={take}");
        /// <summary>
        /// The permission object is sent whole as JSON, in the same form as it is read.
        /// </summary>
        public Task<AppPermission> AppPermissionsPutLegacyAsync(int legacyId, AppPermission permission, string x_Correlation_ID) => PutAsync<AppPermission>($"appPermissions/legacy/{legacyId}", permission, x_Correlation_ID);
        public Task AppPermissionDeleteByLegacyIdAsync(int legacyId, string x_Correlation_ID) => DeleteAsync($"appPermissions/legacy/{legacyId}", x_Correlation_ID);
        public Task<List<Noah.Cloud.App.Public.Model.Events.EventSubscription>> EventSubscriptionsGetAsync() => GetAsync<List<Noah.Cloud.App.Public.Model.Events.EventSubscription>>("eventSubscriptions");
        public Task<Noah.Cloud.App.Public.Model.Events.EventSubscription> EventSubscriptionsPostCreateAsync(Noah.Cloud.App.Public.Model.Events.CreateEventSubscriptionRequest request, string x_Correlation_ID) => PostAsync<Noah.Cloud.App.Public.Model.Events.EventSubscription>("eventSubscriptions", request, x_Correlation_ID);
        /// <summary>
        /// Posts the query object as JSON to wsi/besQuery and returns the parsed answer; an empty
        /// success body gives null.
        /// </summary>
        public Task<BesQueryReponse> WsiPostBesQueryRequestAsync(BesQueryRequest data, string x_Correlation_ID) => PostAsync<BesQueryReponse>("wsi/besQuery", data, x_Correlation_ID);

        #endregion
    }
}
