/*
 * Wraps cloud API endpoints as async methods that all follow the same sequence. Each one awaits
 * PrepareRequestAsync, starts a Stopwatch, copies this class's RequestResponseHeaderHandler onto
 * the shared _RequestWrapper, and sends a GET, POST, PUT or DELETE built from an apiClient route,
 * then stops timing. Most methods then set the result's PropertyHandling to Default before
 * checking it. A result whose Status is ResponseStatus.OK yields its Data, or nothing for the
 * non-generic ApiResult calls. Any other status becomes a CloudRequestFailedException that carries
 * the result and the elapsed milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Noah.Cloud.App.ApiClient;
using Noah.Cloud.App.Public.Model;
using Noah.Cloud.App.Public.Model.Events;
using Polly;
using Exception = System.Exception;
using RequestHandling = Noah.Cloud.App.ApiClient.RequestHandling;
using RequestWrapper = Noah.Cloud.App.ApiClient.RequestWrapper;
using Action = Noah.Cloud.App.Public.Model.Action;
using Session = Noah.Cloud.App.Public.Model.Session;
using Task = System.Threading.Tasks.Task;
using System.Diagnostics;
using Noah.Trace;

namespace NoahDatabaseCoreCloud
{
    internal partial class ApiClientWrapper
    {
        /// <summary>
        /// Starts as true. None of the request methods in this file read or change it, so toggling
        /// it does not alter the sequence of steps they run.
        /// </summary>
        public bool UsePollyPolicy { get; set; } = true;

        /// <summary>
        /// If set up, will be used instead the standart policy
        /// </summary>
        public IAsyncPolicy<HttpResponseMessage> CustomAsyncPolicy { get; set; } = null;

        /// <summary>
        /// Set this callback to get informed on every request/response
        ///
        /// Provides RequestHeaders, RequestUri, RequestMethod, ResponseHeaders and HttpStatusCode
        /// </summary>
        public Action<HttpRequestHeaders, Uri, HttpMethod, HttpResponseHeaders, HttpStatusCode>
            RequestResponseHeaderHandler { get; set; } = null;


        /// <summary>
        /// Fetches the distinct module group numbers. This is the only wrapper here that does not
        /// return Data as received: ToArray copies it into a new int array, so the caller gets a
        /// fixed-size array typed as ICollection&lt;int&gt;, separate from the result object.
        /// </summary>
        public async Task<ICollection<int>> ActionGetDisctinctModuleGroupsAsync()
        {
            // Awaited before the stopwatch starts, so time spent preparing is never part of the
            // milliseconds reported on failure. It is called with no argument, unlike the methods
            // that take x_Correlation_ID and forward it.
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            // Restart on a fresh Stopwatch resets it to zero and starts it. For example, a request
            // taking 420 ms produces 420 in the exception thrown below.
            sw.Restart();
            // _RequestWrapper is one object used by every method here, so the handler is copied
            // again before each request. Assigning a new callback, or null, to
            // RequestResponseHeaderHandler between calls changes what the next request uses.
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            // ActionsDistinctModuleGroups is passed without call parentheses, while most routes
            // here are produced by calling an apiClient method with the request's parameters.
            ApiResult<ICollection<int>> results =
                await _RequestWrapper.RequestGetAsync(_RequestWrapper.apiClient.ActionsDistinctModuleGroups,
                    RequestHandling.Default);
            // Stopped before the status check, so the elapsed time covers the request and not the
            // building of the exception.
            sw.Stop();

            // Set after the response arrives and before Data is read. ActionGetByIdOnlyAsync and
            // PatientsMergePutAsync leave this property as the wrapper returned it.
            results.PropertyHandling = PropertyHandling.Default;

            // Only ResponseStatus.OK counts as success. Every other status value ends in the throw
            // below.
            if (results.Status == ResponseStatus.OK)
            {
                // Enumerable.ToArray would throw ArgumentNullException if Data were null, which
                // surfaces as that exception instead of CloudRequestFailedException.
                return results.Data.ToArray();
            }

            // The exception holds the full result plus the measured milliseconds. Exceptions
            // raised by PrepareRequestAsync or the wrapper are not caught in this method and reach
            // the caller unchanged, with no timing attached.
            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Looks up a single Patient by a context, name and value triple. The three strings go to
        /// PatientsByMetadata unchanged, with no null or empty checks in this method.
        /// </summary>
        public async Task<Patient> PatientsGetByMetadataAsync(string context, string name, string value)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<Patient> results = await _RequestWrapper.RequestGetAsync(
                _RequestWrapper.apiClient.PatientsByMetadata(context, name, value), RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                // Data is returned without a null check, so an OK result hands back whatever Data
                // holds.
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Reads manufacturer setups for one manufacturer code, restricted by keys. The keys
        /// sequence is forwarded as given, without being materialised or checked here.
        /// </summary>
        public async Task<PagedCollectionOfManufacturerSetup> ManufacturerSetupsGetPagedByManufacturerCodeAndKeysAsync(
            int code, IEnumerable<string> keys)
        {
            // Passes null explicitly. This method and several others pass null, most read methods
            // call it with no argument, and methods with x_Correlation_ID forward the caller's
            // value, which defaults to an empty string.
            await PrepareRequestAsync(null);

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<PagedCollectionOfManufacturerSetup> results = await _RequestWrapper.RequestGetAsync(
                _RequestWrapper.apiClient.ManufacturerSetupsPagedBycode(code, keys, null), RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Returns the keys stored under one manufacturer code. The string array comes straight
        /// from Data, with no copy, unlike the module group method above.
        /// </summary>
        public async Task<string[]> ManufacturerSetupsKeysGetByCodeAsync(int code)
        {
            await PrepareRequestAsync(null);

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<string[]> results = await _RequestWrapper.RequestGetAsync(
                _RequestWrapper.apiClient.ManufacturerSetupsKeysByCode(code), RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Deletes one manufacturer setup addressed by code and key. The correlation id, defaulting
        /// to an empty string, goes only to PrepareRequestAsync and not to the route.
        /// </summary>
        public async Task ManufacturerSetupsDeleteByCodeAndKeyAsync(int code, string key, string x_Correlation_ID = "")
        {
            await PrepareRequestAsync(x_Correlation_ID);

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult results =
                await _RequestWrapper.RequestDeleteAsync(
                    _RequestWrapper.apiClient.ManufacturerSetupsByCodeAndKey(code, key), RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            // The non-generic ApiResult carries no data, so success is decided by Status alone and
            // the method simply returns.
            if (results.Status == ResponseStatus.OK)
            {
                return;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Creates manufacturer setups under a code. manufacturerSetups is the request body, and
        /// the resulting paged collection comes back as Data.
        /// </summary>
        public async Task<PagedCollectionOfManufacturerSetup> ManufacturerSetupsFromCodePostCreateAsync(int code,
            CreateManufacturerSetupsRequest manufacturerSetups, string x_Correlation_ID = "")
        {
            await PrepareRequestAsync(x_Correlation_ID);

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<PagedCollectionOfManufacturerSetup> results = await _RequestWrapper.RequestPostAsync(
                manufacturerSetups, _RequestWrapper.apiClient.ManufacturerSetupsFromCodePostCreate(code, null),
                RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }


        /// <summary>
        /// Creates an app permission by POSTing data to AppPermissions and returns the
        /// AppPermission carried in Data. Like ActionsDistinctModuleGroups, that route is passed
        /// without call parentheses.
        /// </summary>
        public async Task<AppPermission> AppPermissionsPostCreateAsync(CreateAppPermissionRequest data,
            string x_Correlation_ID = "")
        {
            await PrepareRequestAsync(x_Correlation_ID);

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<AppPermission> results =
                await _RequestWrapper.RequestPostAsync(data, _RequestWrapper.apiClient.AppPermissions,
                    RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Updates the app permission addressed by legacyId with a PUT of request. The route uses
        /// the two-argument form AppPermissionWith(legacyId, null), while
        /// AppPermissionDeleteByLegacyIdAsync uses the one-argument form.
        /// </summary>
        public async Task<AppPermission> AppPermissionsPutUpdateLegacyAsync(int legacyId,
            UpdateAppPermissionLegacyRequest request, string x_Correlation_ID = "")
        {
            await PrepareRequestAsync(x_Correlation_ID);

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<AppPermission> results =
                await _RequestWrapper.RequestPutAsync(request,
                    _RequestWrapper.apiClient.AppPermissionWith(legacyId, null),
                    RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Reads one page of app permissions. skip and take are forwarded with no range check, so
        /// zero, negative or very large values reach the route builder as they are.
        /// </summary>
        public async Task<PagedCollectionOfAppPermission> AppPermissionsGetPagedAsync(int skip, int take)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<PagedCollectionOfAppPermission> results = await _RequestWrapper.RequestGetAsync(
                _RequestWrapper.apiClient.AppPermissionsPaged(skip, take), RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Deletes an app permission by legacy id using the single-argument AppPermissionWith
        /// route. Success returns nothing.
        /// </summary>
        public async Task AppPermissionDeleteByLegacyIdAsync(int legacyId, string x_Correlation_ID = "")
        {
            await PrepareRequestAsync(x_Correlation_ID);

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult results =
                await _RequestWrapper.RequestDeleteAsync(_RequestWrapper.apiClient.AppPermissionWith(legacyId),
                    RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Pages through patients that have metadata under the given context and name. All four
        /// arguments pass through unchanged.
        /// </summary>
        public async Task<PagedCollectionOfPatient> PatientsGetPagedByMetadataContextAndNameAsync(string context,
            string name, int skip, int take)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<PagedCollectionOfPatient> results = await _RequestWrapper.RequestGetAsync(
                _RequestWrapper.apiClient.PatientsPagedByMetadataContextAndName(context, name, skip, take),
                RequestHandling
                    .Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Pages a legacy patient's metadata within one context.
        /// </summary>
        public async Task<PagedCollectionOfPatientMetadata> PatientMetadatasLegacyGetPagedByContextAsync(int legacyId,
            string context, int skip, int take)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            // No RequestHandling argument is passed here, so the wrapper's own default for that
            // parameter applies, which need not match the RequestHandling.Default used by most
            // other methods.
            ApiResult<PagedCollectionOfPatientMetadata> results =
                await _RequestWrapper.RequestGetAsync(
                    _RequestWrapper.apiClient.PatientMetadatasPagedByContext(legacyId, context, skip, take));
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Fetches one PatientMetadata entry by context and name. The Guid is handed to the route
        /// builder as a Guid, not converted with ToString as in PatientMetadatasPostCreateAsync.
        /// </summary>
        public async Task<PatientMetadata> PatientMetadatasGetByContextAndNameAsync(Guid guid, string context,
            string name)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<PatientMetadata> results = await _RequestWrapper.RequestGetAsync(
                _RequestWrapper.apiClient.PatientMetadataByContextAndName(guid, context, name), RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Same context and name lookup as PatientMetadatasGetByContextAndNameAsync, but addressed
        /// by an int legacy id instead of a Guid.
        /// </summary>
        public async Task<PatientMetadata> PatientMetadatasLegacyGetByContextAndNameAsync(int legacyId, string context,
            string name)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<PatientMetadata> results = await _RequestWrapper.RequestGetAsync(
                _RequestWrapper.apiClient.PatientMetadataLegacyByContextAndName(legacyId, context, name),
                RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }


        /// <summary>
        /// Creates a metadata entry for a patient from data. Guid.ToString() with no format
        /// argument produces the hyphenated 36-character "D" form, and that string is what the
        /// route builder receives.
        /// </summary>
        public async Task<PatientMetadata> PatientMetadatasPostCreateAsync(Guid patientId,
            CreatePatientMetadataRequest data, string x_Correlation_ID = "")
        {
            await PrepareRequestAsync(x_Correlation_ID);

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<PatientMetadata> results = await _RequestWrapper.RequestPostAsync(data,
                _RequestWrapper.apiClient.PatientMetadatasPostCreate(patientId.ToString()),
                RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Deletes one metadata entry of a patient. Both Guids are converted to strings for the
        /// route.
        /// </summary>
        public async Task PatientMetadatasDeleteByIdAsync(Guid patientId, Guid id, string x_Correlation_ID = "")
        {
            await PrepareRequestAsync(x_Correlation_ID);

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            // No RequestHandling argument is passed, so the wrapper's default for that parameter
            // is used.
            ApiResult results =
                await _RequestWrapper.RequestDeleteAsync(
                    _RequestWrapper.apiClient.PatientMetadataById(patientId.ToString(), id.ToString()));
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Reads one Action by its Guid.
        /// </summary>
        public async Task<Action> ActionGetByIdOnlyAsync(Guid actionId)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<Action> results =
                await _RequestWrapper.RequestGetAsync(_RequestWrapper.apiClient.ActionWith(actionId.ToString()),
                    RequestHandling.Default);
            // Unlike most methods, PropertyHandling is not assigned here, so Data is returned with
            // the result object's handling as the wrapper set it.
            sw.Stop();

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }


        /// <summary>
        /// Posts an activity log entry and returns the stored ActivityLogRecord. The route builder
        /// is given null, and the correlation id reaches only PrepareRequestAsync.
        /// </summary>
        public async Task<ActivityLogRecord> ActivityLogsPostCreateAsync(CreateActivityLogRequest logRequest,
            string x_Correlation_ID = "")
        {
            await PrepareRequestAsync(x_Correlation_ID);

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<ActivityLogRecord> results = await _RequestWrapper.RequestPostAsync(logRequest,
                _RequestWrapper.apiClient.ActivityLogsPostCreate(null), RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }


        /// <summary>
        /// Pages the comments of a patient addressed by legacy id. skip and take are forwarded
        /// unchecked.
        /// </summary>
        public async Task<PagedCollectionOfPatientComment> PatientCommentsLegacyGetPagedAsync(int legacyId, int skip,
            int take)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<PagedCollectionOfPatientComment> results = await _RequestWrapper.RequestGetAsync(
                _RequestWrapper.apiClient.PatientCommentsPaged(legacyId, skip, take), RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Reads one page of user roles, with the same unchecked skip and take pass-through as
        /// AppPermissionsGetPagedAsync.
        /// </summary>
        public async Task<PagedCollectionOfUserRole> UserRolesGetPagedAsync(int skip, int take)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<PagedCollectionOfUserRole> results =
                await _RequestWrapper.RequestGetAsync(_RequestWrapper.apiClient.UserRolesPaged(skip, take),
                    RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Reads one page of action categories. Returns the paged collection from Data on OK.
        /// </summary>
        public async Task<PagedCollectionOfActionCategory> ActionCategoriesGetPagedAsync(int skip, int take)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<PagedCollectionOfActionCategory> results =
                await _RequestWrapper.RequestGetAsync(_RequestWrapper.apiClient.ActionCategoriesPaged(skip, take),
                    RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Reads one page of data types as a PagedCollectionOfNoahDataType.
        /// </summary>
        public async Task<PagedCollectionOfNoahDataType> DataTypesGetPagedAsync(int skip, int take)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<PagedCollectionOfNoahDataType> results =
                await _RequestWrapper.RequestGetAsync(_RequestWrapper.apiClient.DataTypesPaged(skip, take),
                    RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Reads one page of manufacturers from the global settings routes.
        /// </summary>
        public async Task<PagedCollectionOfManufacturer> NoahGlobalSettingsManufacturersGetPagedAsync(int skip, int take)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<PagedCollectionOfManufacturer> results =
                await _RequestWrapper.RequestGetAsync(
                    _RequestWrapper.apiClient.NoahGlobalSettingsManufacturersPaged(skip, take), RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Reads one page of module categories.
        /// </summary>
        public async Task<PagedCollectionOfModuleCategory> ModuleCategoriesGetPagedAsync(int skip, int take)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<PagedCollectionOfModuleCategory> results = await _RequestWrapper.RequestGetAsync(
                _RequestWrapper.apiClient.ModuleCategoriesPaged(skip, take), RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Reads one page of protocols.
        /// </summary>
        public async Task<PagedCollectionOfNoahProtocol> ProtocolsGetPagedAsync(int skip, int take)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<PagedCollectionOfNoahProtocol> results = await _RequestWrapper.RequestGetAsync(
                _RequestWrapper.apiClient.ProtocolsPaged(skip, take), RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Get latest Noah JSON or Noah DTA files
        /// </summary>
        /// <param name="fileType">Noah JSON or Noah DTA</param>
        /// <returns>Noah global file</returns>
        internal async Task<NoahGlobalFiles> GetLatestNoahGlobalFilesAsync(NoahGlobalFilesType fileType)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            // fileType is forwarded to NoahGlobalSettingsLatest as given. An enum value outside
            // the defined members is not rejected in this method.
            ApiResult<NoahGlobalFiles> results = await _RequestWrapper.RequestGetAsync(
                _RequestWrapper.apiClient.NoahGlobalSettingsLatest(fileType), RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Reads one page of event subscriptions. The create and update counterparts follow below.
        /// </summary>
        public async Task<PagedCollectionOfEventSubscription> EventSubscriptionsGetPagedAsync(int skip, int take)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<PagedCollectionOfEventSubscription> results =
                await _RequestWrapper.RequestGetAsync(_RequestWrapper.apiClient.EventSubscriptionsPaged(skip, take),
                    RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }


        /// <summary>
        /// Sends data as the body of a PUT and returns the updated EventSubscription from Data.
        /// </summary>
        public async Task<EventSubscription> EventSubscriptionsPutUpdateAsync(Guid id,
            UpdateEventSubscriptionRequest data, string x_Correlation_ID = "")
        {
            await PrepareRequestAsync(x_Correlation_ID);

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<EventSubscription> results =
                await _RequestWrapper.RequestPutAsync(data, _RequestWrapper.apiClient.EventSubscriptionsPutUpdate(null),
                    RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }


        /// <summary>
        /// Creates an event subscription by POSTing data. EventSubscriptionsCreate also receives
        /// null, while the correlation id goes to PrepareRequestAsync.
        /// </summary>
        public async Task<EventSubscription> EventSubscriptionsPostCreateAsync(CreateEventSubscriptionRequest data,
            string x_Correlation_ID = "")
        {
            await PrepareRequestAsync(x_Correlation_ID);

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<EventSubscription> results =
                await _RequestWrapper.RequestPostAsync(data, _RequestWrapper.apiClient.EventSubscriptionsCreate(null),
                    RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }


        /// <summary>
        /// Reads one patient session by its Guid, which is turned into a string for
        /// PatientSessionWith.
        /// </summary>
        public async Task<Session> PatientSessionsGetByIdOnlyAsync(Guid sessionId)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<Session> results =
                await _RequestWrapper.RequestGetAsync(_RequestWrapper.apiClient.PatientSessionWith(sessionId.ToString()),
                    RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Updates a metadata entry addressed by a patient Guid and an entry Guid, sending data as
        /// the PUT body. Returns the updated PatientMetadata.
        /// </summary>
        public async Task<PatientMetadata> PatientMetadatasPutUpdateAsync(Guid patientId, Guid id,
            UpdatePatientMetadataRequest data, string x_Correlation_ID = "")
        {
            await PrepareRequestAsync(x_Correlation_ID);

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<PatientMetadata> results = await _RequestWrapper.RequestPutAsync(data,
                _RequestWrapper.apiClient.PatientMetadataPutUpdate(patientId.ToString(), id.ToString()),
                RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Returns a plain int. Because Data is a value type here, an OK result always yields a
        /// number and never null.
        /// </summary>
        public async Task<int> NoahGlobalSettingsVersionGetAsync()
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<int> results =
                await _RequestWrapper.RequestGetAsync(_RequestWrapper.apiClient.NoahGlobalSettingsVersionGet(),
                    RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Parameterless read of the cloud's VersionInfo. It uses the same prepare, time, send and
        /// check sequence with no route arguments.
        /// </summary>
        public async Task<VersionInfo> GetCloudVersionInfoAsync()
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<VersionInfo> results =
                await _RequestWrapper.RequestGetAsync(_RequestWrapper.apiClient.VersionInfoGet(),
                    RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Reads the blob size limits.
        /// </summary>
        public async Task<NoahBlobSizeLimits> NoahBlobSizeLimitsGetAsync()
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            // No RequestHandling argument is passed, so the wrapper's default for that parameter
            // applies.
            ApiResult<NoahBlobSizeLimits> results =
                await _RequestWrapper.RequestGetAsync(_RequestWrapper.apiClient.NoahBlobSizeLimitsGet());
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Reads one user metadata entry. Both Guids are converted to strings, and the wrapper's
        /// default request handling is used since none is passed.
        /// </summary>
        public async Task<UserMetadata> UserMetadataGetByIdAsync(Guid userId, Guid id)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<UserMetadata> results = await _RequestWrapper.RequestGetAsync(
                _RequestWrapper.apiClient.UserMetadataById(userId.ToString(), id.ToString()));
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Pages a patient's metadata by Guid, with no context filter, unlike
        /// PatientMetadatasLegacyGetPagedByContextAsync.
        /// </summary>
        public async Task<PagedCollectionOfPatientMetadata> PatientMetadatasGetPagedAsync(Guid patientId, int skip,
            int take)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<PagedCollectionOfPatientMetadata> results = await _RequestWrapper.RequestGetAsync(
                _RequestWrapper.apiClient.PatientMetadatasPaged(patientId.ToString(), skip, take),
                RequestHandling
                    .Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Reads a Metadata record by Guid, relying on the wrapper's default request handling.
        /// </summary>
        public async Task<Metadata> MetadataGetByIdAsync(Guid id)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<Metadata> results =
                await _RequestWrapper.RequestGetAsync(_RequestWrapper.apiClient.MetadataById(id.ToString()));
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Returns Data as the ICollection&lt;PortalInfo&gt; it arrived as, with no copy.
        /// </summary>
        public async Task<ICollection<PortalInfo>> PortalInfosGetAsync()
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<ICollection<PortalInfo>> results =
                await _RequestWrapper.RequestGetAsync(_RequestWrapper.apiClient.PortalInfosGet());
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Sends a parameterless DELETE on the log-off route. PrepareRequestAsync still runs first,
        /// as for every other call.
        /// </summary>
        public async Task LogOffOnThisDeviceAsync()
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult results =
                await _RequestWrapper.RequestDeleteAsync(
                    _RequestWrapper.apiClient.AuthenticationLogoffOnThisDeviceDelete());
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// POSTs a legacy actions import and returns the collection of strings found in Data.
        /// Neither a correlation id nor a RequestHandling argument is passed.
        /// </summary>
        public async Task<ICollection<string>> ImportActionsAsync(CreateImportActionsLegacyRequest import)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<ICollection<string>> results =
                await _RequestWrapper.RequestPostAsync(import, _RequestWrapper.apiClient.ActionsLegacyPostImport());
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Reads one page of patient groups.
        /// </summary>
        public async Task<PagedCollectionOfPatientGroup> PatientGroupsGetPagedAsync(int skip, int take)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<PagedCollectionOfPatientGroup> results =
                await _RequestWrapper.RequestGetAsync(_RequestWrapper.apiClient.PatientGroupsPaged(skip, take),
                    RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Pages the patient groups a user account belongs to. The Guid is converted to a string,
        /// and the route's last argument is fixed as null.
        /// </summary>
        public async Task<PagedCollectionOfUserAccountPatientGroup> PatientGroupsUserMembershipsGetPagedAsync(
            Guid userAccountId, int skip, int take)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<PagedCollectionOfUserAccountPatientGroup> results =
                await _RequestWrapper.RequestGetAsync(
                    _RequestWrapper.apiClient.PatientGroupsUserMembershipsPaged(userAccountId.ToString(), skip, take,
                        null),
                    RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Adds a patient to a patient group.
        /// </summary>
        public async Task PatientGroupsPatientMemberPutAsync(Guid patientGroupId, Guid patientId)
        {
            await PrepareRequestAsync(null);

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            // null is passed as the request body, so the route, built from both Guids, carries all
            // the information. Success returns nothing.
            ApiResult results = await _RequestWrapper.RequestPutAsync(null,
                _RequestWrapper.apiClient.PatientGroupsPatientMemberPut(patientGroupId.ToString(), patientId.ToString(),
                    null), RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// PUTs body to the route for all of a patient's group memberships. On OK the method
        /// returns without data.
        /// </summary>
        public async Task PatientGroupsPatientMemberAllPutAsync(Guid patientId,
            UpdatePatientGroupsPatientMembersAllRequest body)
        {
            await PrepareRequestAsync(null);

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult results = await _RequestWrapper.RequestPutAsync(body,
                _RequestWrapper.apiClient.PatientGroupsPatientMemberAllPut(patientId.ToString(), null),
                RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Pages the patient groups a patient belongs to. The route's last argument is fixed as
        /// null.
        /// </summary>
        public async Task<PagedCollectionOfPatientPatientGroup> PatientGroupsPatientMembershipsGetPagedAsync(
            Guid patientId, int skip, int take)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<PagedCollectionOfPatientPatientGroup> results = await _RequestWrapper.RequestGetAsync(
                _RequestWrapper.apiClient.PatientGroupsPatientMembershipsPaged(patientId.ToString(), skip, take, null),
                RequestHandling
                    .Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// DELETE on the membership route built from the group and patient Guids, with a fixed null
        /// last argument.
        /// </summary>
        public async Task PatientGroupsPatientMemberDeleteAsync(Guid patientGroupId, Guid patientId)
        {
            await PrepareRequestAsync(null);

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult results = await _RequestWrapper.RequestDeleteAsync(
                _RequestWrapper.apiClient.PatientGroupsPatientMemberDelete(patientGroupId.ToString(),
                    patientId.ToString(), null), RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Reads one page of duplicate patient entries.
        /// </summary>
        public async Task<PagedCollectionOfPatientDuplicates> PatientsDuplicatesGetPagedAsync(int skip, int take)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult<PagedCollectionOfPatientDuplicates> results =
                await _RequestWrapper.RequestGetAsync(_RequestWrapper.apiClient.PatientsDuplicatesPaged(skip, take),
                    RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Filtered patient paging uses POST rather than GET.
        /// </summary>
        public async Task<PagedCollectionOfPatient> PatientsGetPagedFilteredAsync(int skip, int take,
            PatientsFilter filter)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            // filter sits in the body slot that the other POST methods use for their request
            // objects, while skip and take go into the route.
            ApiResult<PagedCollectionOfPatient> results = await _RequestWrapper.RequestPostAsync(filter,
                _RequestWrapper.apiClient.PatientsPagedFiltered(skip, take),
                RequestHandling.Default);
            sw.Stop();

            results.PropertyHandling = PropertyHandling.Default;

            if (results.Status == ResponseStatus.OK)
            {
                return results.Data;
            }

            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// PUTs with a null body to a route built from both patient Guids, in the order patientId
        /// then dstPatientId.
        /// </summary>
        public async Task PatientsMergePutAsync(Guid patientId, Guid dstPatientId)
        {
            await PrepareRequestAsync();

            Stopwatch sw = new Stopwatch();
            sw.Restart();
            _RequestWrapper.RequestResponseHeaderHandler = RequestResponseHeaderHandler;
            ApiResult results = await _RequestWrapper.RequestPutAsync(null,
                _RequestWrapper.apiClient.PatientsMergePut(patientId.ToString(), dstPatientId.ToString()),
                RequestHandling.Default);
            sw.Stop();

            // As in ActionGetByIdOnlyAsync, PropertyHandling is not assigned before this status
            // check.
            if (results.Status == ResponseStatus.OK)
            {
                return;
            }
            throw new CloudRequestFailedException(results, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Auto-property holding any string without validation. It is null until assigned.
        /// </summary>
        public string BusinessPartnerToken { get; set; }
        /// <summary>
        /// Also null until assigned. None of the request methods in this file read it.
        /// </summary>
        public string AppInstID { get; set; }
    }
}
