/*
 * Wraps calls to the cloud API client for actions, action previews, unbound actions, key-setting
 * metadata, patient identifications, manufacturers and users, adding timing and debug logging
 * around each call. Methods that return data follow one sequence: start a stopwatch, await the
 * matching ApiManager.Client call, pass the ApiResult and an endpoint label to
 * NdcCloudErrorManager.HandleResult, and keep result.Result only when that returns true. Otherwise
 * they return null. Methods returning a bare Task await the client and log, without passing
 * anything to HandleResult. The methods do not depend on each other and can be called in any
 * order; they only use the client and _logger.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Noah.Cloud.App.Public.Model;
using Noah.Cloud.App.ApiClient;
using log4net;
using NoahDatabaseCoreBase;
using System.Collections.Generic;
using System.Diagnostics;

namespace NoahDatabaseCoreCloud
{
    internal partial class ApiClientWrapper
    {
        /// <summary>
        /// Sends an action-preview update for a legacy action id and returns the preview from the
        /// response, or null when HandleResult rejects the result.
        /// </summary>
        public async Task<ActionPreview> UpdateActionPreview(int legacyactionId, UpdatePreviewLegacyRequest updateActionPreview, string x_Correlation_ID = null)
        {
            // Started before the request so the logged duration covers the network call and result
            // handling.
            var stopwatch = Stopwatch.StartNew();
            ActionPreview actionPreview = null;
            ApiResult<ActionPreview> result;

            // The correlation id is forwarded unchanged; when the caller omits it, null is passed
            // through to the client.
            result = await ApiManager.Client.UpdateActionPreview(legacyactionId, updateActionPreview, x_Correlation_ID);


            // The endpoint string is only a label given to HandleResult to identify this call.
            // Only a true return lets the payload through, so a caller receiving null cannot tell
            // which failure occurred.
            if (NdcCloudErrorManager.HandleResult(result, "/actions/legacy/{legacyActionId}/actionPreview"))
                actionPreview = result.Result;

            // The request object is interpolated, so what appears in the log depends on its
            // ToString output.
            _logger.Debug($"UpdateActionPreview for actionId:{legacyactionId}, update:{updateActionPreview}, x_Correlation_ID:{x_Correlation_ID} duration:{stopwatch.ElapsedMilliseconds}ms");

            return actionPreview;
        }

        /// <summary>
        /// Overload keyed by patient and module ids rather than an action id. It awaits the client
        /// call but returns nothing and does not inspect any response.
        /// </summary>
        public async Task UpdateActionPreview(int legacyPatientId, int moduleId, string x_Correlation_ID = null)
        {
            var stopwatch = Stopwatch.StartNew();
            await ApiManager.Client.UpdateActionPreview(legacyPatientId, moduleId, x_Correlation_ID);
            _logger.Debug($"UpdateActionPreview for legacyPatientId:{legacyPatientId}, moduleId:{moduleId}, x_Correlation_ID:{x_Correlation_ID} duration:{stopwatch.ElapsedMilliseconds}ms");

        }

        /// <summary>
        /// Awaits the link update for the given legacy session and logs the elapsed time. No result
        /// is returned or checked here.
        /// </summary>
        public async Task UpdateActionPatientLink(int legacySessionId, string x_Correlation_ID = null)
        {
            var stopwatch = Stopwatch.StartNew();
            await ApiManager.Client.UpdateActionPatientLink(legacySessionId, x_Correlation_ID);

            _logger.Debug($"UpdateActionPatientLink for legacySessionId:{legacySessionId}, x_Correlation_ID:{x_Correlation_ID} duration:{stopwatch.ElapsedMilliseconds}ms");
        }

        /// <summary>
        /// Removes the action-patient link for a legacy action id. As with the other Task-only
        /// methods, nothing is passed to HandleResult.
        /// </summary>
        public async Task DeleteActionPatientLink(int legacyActionId, string x_Correlation_ID = null)
        {
            var stopwatch = Stopwatch.StartNew();
            await ApiManager.Client.DeleteActionPatientLink(legacyActionId, x_Correlation_ID);

            _logger.Debug($"DeleteActionPatientLink for legacyActionId:{legacyActionId}, x_Correlation_ID:{x_Correlation_ID} duration:{stopwatch.ElapsedMilliseconds}ms");
        }

        /// <summary>
        /// Fetches one page of actions for a module. skip and take are forwarded to the client
        /// without validation or adjustment.
        /// </summary>
        public async Task<PagedCollectionOfAction> GetActions(int moduleId, int skip, int take)
        {
            var stopwatch = Stopwatch.StartNew();
            PagedCollectionOfAction actions = null;
            ApiResult<PagedCollectionOfAction> result;

            result = await ApiManager.Client.GetActions(moduleId, skip, take);

            if (NdcCloudErrorManager.HandleResult(result, "/actions"))
                actions = result.Result;

            // actions?.Count keeps the log line from throwing when HandleResult rejected the
            // result; the count then appears empty in the message.
            _logger.Debug($"Number of actions for moduleId:{moduleId} with parameters skip:{skip}, take:{take} duration:{stopwatch.ElapsedMilliseconds}ms is: {actions?.Count}");

            return actions;
        }

        /// <summary>
        /// Looks up key-setting metadata by context and name, returning null unless HandleResult
        /// accepts the response.
        /// </summary>
        public async Task<Metadata> GetKeySettingMetadata(string context, string name)
        {
            var stopwatch = Stopwatch.StartNew();
            Metadata metaData = null;
            ApiResult<Metadata> result;

            result = await ApiManager.Client.GetKeySettingMetadata(context, name);

            if (NdcCloudErrorManager.HandleResult(result, "/metadata/{context}/{name}"))
                metaData = result.Result;

            _logger.Debug($"GetKeySettingMetadata with parameters context:{context}, name:{name} duration:{stopwatch.ElapsedMilliseconds}ms");

            return metaData;
        }

        /// <summary>
        /// Updates the metadata entry identified by the Guid. The request body is not logged, only
        /// the id and correlation id.
        /// </summary>
        public async Task<Metadata> UpdateKeySettingMetadata(Guid id, UpdateMetadataRequest data, string x_Correlation_ID = null)
        {
            var stopwatch = Stopwatch.StartNew();
            Metadata metaData = null;
            ApiResult<Metadata> result;

            result = await ApiManager.Client.UpdateKeySettingMetadata(id, data, x_Correlation_ID);

            if (NdcCloudErrorManager.HandleResult(result, "/metadata/{id}"))
                metaData = result.Result;

            _logger.Debug($"UpdateKeySettingMetadata with parameters Id:{id}, x_Correlation_ID:{x_Correlation_ID} duration:{stopwatch.ElapsedMilliseconds}ms");

            return metaData;
        }

        /// <summary>
        /// Creates a metadata entry and returns the created object from the response, or null when
        /// HandleResult returns false.
        /// </summary>
        public async Task<Metadata> CreateKeySettingMetadata(CreateMetadataRequest data, string x_Correlation_ID = null)
        {
            var stopwatch = Stopwatch.StartNew();
            Metadata metaData = null;
            ApiResult<Metadata> result;

            result = await ApiManager.Client.CreateKeySettingMetadata(data, x_Correlation_ID);

            if (NdcCloudErrorManager.HandleResult(result, "/metadata/"))
                metaData = result.Result;

            _logger.Debug($"CreateKeySettingMetadata with parameters x_Correlation_ID:{x_Correlation_ID} duration:{stopwatch.ElapsedMilliseconds}ms");

            return metaData;
        }

        /// <summary>
        /// Deletes metadata by id. The id itself is not included in the log message, only the
        /// correlation id and duration.
        /// </summary>
        public async Task DeleteKeySettingMetadata(Guid id, string x_Correlation_ID = null)
        {
            var stopwatch = Stopwatch.StartNew();
            await ApiManager.Client.DeleteKeySettingMetadata(id, x_Correlation_ID);
            _logger.Debug($"DeleteKeySettingMetadata with parameters x_Correlation_ID:{x_Correlation_ID} duration:{stopwatch.ElapsedMilliseconds}ms");
        }

        /// <summary>
        /// Requests a page of action previews restricted to the given legacy ids. The id collection
        /// is passed straight to the client and is not logged.
        /// </summary>
        public async Task<PagedCollectionOfActionPreviewInfo> GetActionPreviews(int skip, int take, IEnumerable<int> legacyIds)
        {
            var stopwatch = Stopwatch.StartNew();
            PagedCollectionOfActionPreviewInfo results = null;
            ApiResult<PagedCollectionOfActionPreviewInfo> result;

            result = await ApiManager.Client.GetActionPreviews(skip, take, legacyIds);

            if (NdcCloudErrorManager.HandleResult(result, "/actions/actionPreviews"))
                results = result.Result;

            // Logs the number of entries received, which stays empty when the result was rejected
            // and results remains null.
            _logger.Debug($"Got {results?.Count} entries from GetActionPreviews with parameters skip:{skip}, take:{take} returning in {stopwatch.ElapsedMilliseconds}ms");

            return results;
        }

        /// <summary>
        /// Pages through unbound actions using skip and take, following the same accept-or-null
        /// pattern as the other paged queries.
        /// </summary>
        public async Task<PagedCollectionOfUnBoundAction> GetUnBoundActions(int skip, int take)
        {
            var stopwatch = Stopwatch.StartNew();
            PagedCollectionOfUnBoundAction results = null;
            ApiResult<PagedCollectionOfUnBoundAction> result;

            result = await ApiManager.Client.GetUnBoundActions(skip, take);

            if (NdcCloudErrorManager.HandleResult(result, "/actions/unbound"))
                results = result.Result;

            _logger.Debug($"Got {results?.Count} entries from GetUnBoundActions with parameters skip:{skip}, take:{take} returning in {stopwatch.ElapsedMilliseconds}ms");

            return results;
        }

        /// <summary>
        /// Unlike the other methods, the locals are declared before the stopwatch starts. The
        /// timing still covers the request because the stopwatch starts before the await.
        /// </summary>
        public async Task<UnBoundAction> GetUnBoundAction(int legacyUnBoundActionId)
        {
            UnBoundAction unBoundAction = null;
            ApiResult<UnBoundAction> result;
            var stopwatch = Stopwatch.StartNew();
            // The client method name uses a lowercase "bound" in Unbound, unlike this wrapper's
            // name.
            result = await ApiManager.Client.GetUnboundAction(legacyUnBoundActionId);

            if (NdcCloudErrorManager.HandleResult(result, "/actions/unbound/legacy/{legacyUnBoundActionId}"))
                unBoundAction = result.Result;

            _logger.Debug($"GetUnBoundAction with parameters legacyUnBoundActionId:{legacyUnBoundActionId} duration:{stopwatch.ElapsedMilliseconds}ms");

            return unBoundAction;
        }

        /// <summary>
        /// Deletes an unbound action by legacy id and logs the id, correlation id and duration. No
        /// response is checked.
        /// </summary>
        public async Task DeleteUnBoundAction(int legacyUnBoundActionId, string x_Correlation_ID = null)
        {
            var stopwatch = Stopwatch.StartNew();
            await ApiManager.Client.DeleteUnboundAction(legacyUnBoundActionId, x_Correlation_ID);

            _logger.Debug($"DeleteUnBoundAction with parameters legacyUnBoundActionId: {legacyUnBoundActionId} x_Correlation_ID: {x_Correlation_ID} duration:{stopwatch.ElapsedMilliseconds}ms");
        }

        /// <summary>
        /// Creates an unbound action from a legacy request and returns the created action, or null
        /// when the result is rejected.
        /// </summary>
        public async Task<UnBoundAction> CreateUnBoundAction(CreateUnBoundActionLegacyRequest request, string x_Correlation_ID = null)
        {
            var stopwatch = Stopwatch.StartNew();
            UnBoundAction unBoundAction = null;
            ApiResult<UnBoundAction> result;

            result = await ApiManager.Client.CreateUnboundAction(request, x_Correlation_ID);


            // Create and update pass the same label to HandleResult, so anything keyed on this
            // label cannot distinguish the two calls.
            if (NdcCloudErrorManager.HandleResult(result, "/actions/unbound/legacy/{}"))
                unBoundAction = result.Result;

            _logger.Debug($"CreateUnboundAction with parameters x_Correlation_ID: {x_Correlation_ID} duration:{stopwatch.ElapsedMilliseconds}ms");

            return unBoundAction;
        }
        /// <summary>
        /// Updates an existing unbound action by legacy id and returns the response payload, or
        /// null when HandleResult returns false.
        /// </summary>
        public async Task<UnBoundAction> UpdateUnBoundAction(int legacyUnboundActionId, UpdateUnBoundActionLegacyRequest request, string x_Correlation_ID = null)
        {
            var stopwatch = Stopwatch.StartNew();
            UnBoundAction unBoundAction = null;
            ApiResult<UnBoundAction> result;

            result = await ApiManager.Client.UpdateUnBoundAction(legacyUnboundActionId, request, x_Correlation_ID);

            if (NdcCloudErrorManager.HandleResult(result, "/actions/unbound/legacy/{}"))
                unBoundAction = result.Result;

            _logger.Debug($"UpdateUnBoundAction with parameters x_Correlation_ID: {x_Correlation_ID} duration:{stopwatch.ElapsedMilliseconds}ms");

            return unBoundAction;
        }

        /// <summary>
        /// Deletes one identification of a legacy patient, selected by manufacturer code and
        /// identification string. The identification value appears in the debug log.
        /// </summary>
        public async Task DeletePatientIdentification(int legacyPatientId, int manufacturerCode, string identification, string x_Correlation_ID = null)
        {
            var stopwatch = Stopwatch.StartNew();
            await ApiManager.Client.DeletePatientIdentification(legacyPatientId, manufacturerCode, identification, x_Correlation_ID);
            _logger.Debug($"DeletePatientIdentification for {legacyPatientId} with parameters manufacturerCode:{manufacturerCode}, identification:{identification}, x_Correlation_ID:{x_Correlation_ID} duration:{stopwatch.ElapsedMilliseconds}ms");
        }

        /// <summary>
        /// Searches patients by manufacturer code and identification with paging. The result may be
        /// null, and the page count is not logged.
        /// </summary>
        public async Task<PagedCollectionOfPatient> QueryPatient(int manufacturerCode, string identification, int skip, int take)
        {
            var stopwatch = Stopwatch.StartNew();
            PagedCollectionOfPatient patients = null;
            ApiResult<PagedCollectionOfPatient> result;

            result = await ApiManager.Client.QueryPatient(manufacturerCode, identification, skip, take);

            if (NdcCloudErrorManager.HandleResult(result, "/patients"))
                patients = result.Result;

            _logger.Debug($"QueryPatient for manufacturerCode:{manufacturerCode}, identification:{identification}, skip:{skip}, take:{take} duration:{stopwatch.ElapsedMilliseconds}ms");

            return patients;
        }

        /// <summary>
        /// Adds an identification to the patient with the given Guid and returns the created
        /// identification, or null when HandleResult rejects the result.
        /// </summary>
        public async Task<PatientIdentification> CreatePatientIdentification(Guid patientId, CreatePatientIdentificationRequest data, string x_Correlation_ID = null)
        {
            var stopwatch = Stopwatch.StartNew();
            PatientIdentification identification = null;
            ApiResult<PatientIdentification> result;

            result = await ApiManager.Client.CreatePatientIdentification(patientId, data, x_Correlation_ID);

            if (NdcCloudErrorManager.HandleResult(result, "/patients/{patientId}/identifications"))
                identification = result.Result;

            // Reads ManufacturerCode and Identification from the request for logging after the
            // call has completed.
            _logger.Debug($"CreatePatientIdentification for patient:{patientId} with parameters manufacturerCode:{data.ManufacturerCode}, identification:{data.Identification}, x_Correlation_ID:{x_Correlation_ID} duration:{stopwatch.ElapsedMilliseconds}ms");

            return identification;
        }

        /// <summary>
        /// Looks up a manufacturer by its integer code.
        /// </summary>
        public async Task<Manufacturer> GetManufacturer(int code)
        {
            var stopwatch = Stopwatch.StartNew();
            Manufacturer manufacturer = null;
            ApiResult<Manufacturer> result;

            result = await ApiManager.Client.GetManufacturer(code);

            // The label passed here differs in form from the one in the Guid overload, so the two
            // lookups report under different names.
            if (NdcCloudErrorManager.HandleResult(result, "/manufacturer/code"))
                manufacturer = result.Result;

            _logger.Debug($"GetManufacturer with parameters code:{code} duration:{stopwatch.ElapsedMilliseconds}ms");

            return manufacturer;
        }

        /// <summary>
        /// Overload that looks up a manufacturer by Guid. It declares the local after the request
        /// but returns the same accept-or-null value.
        /// </summary>
        public async Task<Manufacturer> GetManufacturer(Guid manufacturerGuid)
        {
            var stopwatch = Stopwatch.StartNew();

            ApiResult<Manufacturer> result;
            result = await ApiManager.Client.GetManufacturer(manufacturerGuid);

            Manufacturer manufacturer = null;
            if (NdcCloudErrorManager.HandleResult(result, "/manufacturers/id/{id}"))
                manufacturer = result.Result;

            _logger.Debug($"GetManufacturer with parameters manufacturerGuid:{manufacturerGuid} duration:{stopwatch.ElapsedMilliseconds}ms");
            return manufacturer;
        }

        /// <summary>
        /// Creates a user account and returns it, or null when HandleResult returns false. The
        /// request contents are not logged.
        /// </summary>
        public async Task<UserAccount> CreateUser(CreateUserAccountRequest createUser, string x_Correlation_ID = null)
        {
            var stopwatch = Stopwatch.StartNew();
            UserAccount user = null;

            ApiResult<UserAccount> result;

            result = await ApiManager.Client.CreateUser(createUser, x_Correlation_ID);


            // Same acceptance check as the other methods, written with braces; the behaviour is
            // identical.
            if (NdcCloudErrorManager.HandleResult(result, "/users/"))
            {
                user = result.Result;
            }

            _logger.Debug($"CreateUser with parameters x_Correlation_ID:{x_Correlation_ID} duration:{stopwatch.ElapsedMilliseconds}ms");

            return user;
        }

    }
}
