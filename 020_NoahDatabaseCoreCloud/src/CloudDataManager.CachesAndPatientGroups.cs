/*
 * Part of CloudDataManager that holds the per-instance caches and passes manufacturer and
 * patient-group requests to the cloud event service client. Every call passes TenantId, which is
 * read from the current security scope. AutoMapper converts between the service models and the
 * Noah4 data objects in both directions. Writes and deletes go out one mapped record at a time, in
 * order. The part also holds a column filter, a retry logger for HTTP calls and a predicate that
 * decides which event subscriptions pass.
 */
using AutoMapper;
using log4net;
using Noah.Cloud.App.ApiClient.Clients.Events;
using Noah.Cloud.App.ApiClient.Clients.Events.Subscription;
using Noah.Cloud.App.Public.Model.Enums;
using Noah.Cloud.Common.Public;
using Noah.Cloud.Common.Public.Model;
using NoahDataObjects;
using NoahDatabaseCoreCloud.Enums;
using Caches = NoahDatabaseCoreCloud.Helpers.Caches;
using NoahDataInterfaces;
using NoahGlobalObjects;
using NoahServerAnyClient;
using NoahServerLib.NoahSecurity;
using NoahSystemCS_NoahDataObjects;
using NoahSystemCS_SharedLib;
using Model = Noah.Cloud.App.Public.Model;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Polly;
using Polly.Extensions.Http;

namespace NoahDatabaseCoreCloud
{
    public partial class CloudDataManager : IDisposable
    {
        #region CacheSupport

        /// <summary>
        /// The cache properties are get-only, so they can only be assigned during construction;
        /// after that they are shared with the other parts of this class.
        /// </summary>
        internal Caches.FastViewsEnabled FastViewsEnabledCache { get; }
        internal Caches.EventOriginCache EventOriginCache { get; }
        internal Caches.PatientLegacyIds PatientLegacyIdsCache { get; }
        internal Caches.SessionLegacyIds SessionLegacyIdsCache { get; }
        internal Caches.ActionLegacyIds ActionLegacyIdsCache { get; }
        internal Caches.Users UsersCache { get; }
        internal NoahCloudCfgDatabaseAccesslayer CfgDatabaseAccesslayer { get; }
        internal Caches.CurrentPatientCache CurrentPatientCache { get; }

        /// <summary>
        /// This is evaluated on every read, so it always follows the tenant of the current security
        /// context rather than a stored value.
        /// </summary>
        internal Guid TenantId => Security.UserPatientScope.ContextTenantId;

        #endregion

        #region Get/Set Manufacturer

        /// <summary>
        /// Fetches the manufacturer for the current tenant and maps the service model to a
        /// Manufacturer.
        /// </summary>
        internal async Task<Manufacturer> GetManufacturerAsync(Guid manufacturerGuid)
        {
            var manu = await EventServiceClient.GetManufacturer(TenantId, manufacturerGuid);
            return Mapper.Map<Manufacturer>(manu);
        }

        #endregion

        #region PatientGroups

        internal async Task<Noah4PatientGroup[]> GetPatientGroupsAsync()
        {
            var patGroups = await EventServiceClient.GetAllPatientGroups(TenantId);
            return Mapper.Map<Noah4PatientGroup[]>(patGroups);
        }

        #endregion
        #region PatientGroupUsers

        internal async Task<Noah4UserPatientGroup[]> GetPatientGroupUserMembershipsAsync(Guid userGuid)
        {
            var userPatGroups = await EventServiceClient.GetAllUserPatientGroups(TenantId, userGuid);
            return Mapper.Map<Noah4UserPatientGroup[]>(userPatGroups);
        }
        #endregion       

        #region PatientPatientGroups

        /// <summary>
        /// AutoMapper turns one membership into an array of service records. Each record is sent
        /// with its own awaited call, so they go out in sequence, and an exception stops the loop
        /// with the earlier records already stored.
        /// </summary>
        internal async Task PutPatientGroupPatientMemberAsync(Noah4PatientPatientGroup reference)
        {
            var references = Mapper.Map<Model.Events.PatientGroupPatient[]>(reference);
            
            foreach (var reference1 in references)
            {
                await EventServiceClient.SetPatientGroupPatient(TenantId, reference1);
            }
        }
        /// <summary>
        /// Records are sent one by one as in the single-member variant, but the whole collection is
        /// first mapped into one flat array.
        /// </summary>
        internal async Task PutAllPatientGroupPatientMemberAsync(Noah4PatientPatientGroups references)
        {
            var refs = Mapper.Map<Model.Events.PatientGroupPatient[]>(references);

            foreach (var patGroupRef in refs)
            {
                await EventServiceClient.SetPatientGroupPatient(TenantId, patGroupRef);
            }
        }

        internal async Task<Noah4PatientPatientGroup[]> GetPatientGroupPatientMembershipsAsync(Guid patientGuid)
        {
            var references = await EventServiceClient.GetPatientGroupPatientsByPatient(TenantId, patientGuid);
            // The membership list is taken from the response's Result.PatientGroupPatients before
            // it is mapped back to Noah4 objects.
            return Mapper.Map<Noah4PatientPatientGroup[]>(references.Result.PatientGroupPatients);
        }

        /// <summary>
        /// Each mapped record is removed by its pair of group and patient Guids, not by sending the
        /// record itself.
        /// </summary>
        internal async Task DeletePatientGroupPatientMemberAsync(Noah4PatientPatientGroup reference)
        {
            var references = Mapper.Map<Model.Events.PatientGroupPatient[]>(reference);

            foreach (var reference1 in references)
            {
                // The patient group Guid is read from PatientGroup.Guid on the mapped
                // model; the patient Guid comes from Patient.Guid.
                await EventServiceClient.RemovePatientGroupPatient(TenantId, reference1.PatientGroup.Guid, reference1.Patient.Guid);
            }
        }

        #endregion


        /// <summary>
        /// This is a case-sensitive exact match, so only the column named HWFPerIonic counts as
        /// included.
        /// </summary>
        private bool IsColumnIncluded(DataTablesPostModel.ColumnData a)
        {
            return a.name == "HWFPerIonic";
        }

        /// <summary>
        /// Matches Polly's onRetry callback and only logs; for example it writes "retry 2 after
        /// delay of 400 ms" and does not change the retry.
        /// </summary>
        private void OnRetry(
            DelegateResult<HttpResponseMessage> exception,
            TimeSpan timeSpan,
            int retryCount,
            Context context)
        {
            log.Warn($"EventApiclient retry {retryCount} after delay of {timeSpan.TotalMilliseconds} ms");
        }

        /// <summary>
        /// Returns false only when the event carries attachment data with a non-empty attachment
        /// Guid; every other subscription passes.
        /// </summary>
        private bool IsEventSubscribed(Model.Events.EventSubscription e)
        {
            log.Debug($"CloudDataManager.ImportCleanerEventHandler: e.EventTypeGuid {e.EventTypeGuid}");
            // Locally downloaded attachment events pass before their data is checked.
            if (e.EventTypeGuid == NoahEventTypes.AttachmentDownloadedLocallyEvent)
            {
                log.Debug($"CloudDataManager.ImportCleanerEventHandler: NoahEventTypes.AttachmentDownloadedLocallyEvent {NoahEventTypes.AttachmentDownloadedLocallyEvent}");
                return true;
            }

            // Events that carry no data pass.
            if (e.EventData == null)
                return true;

            var tupleTypeAttachment = e.EventData.GetAttachmentEventDataOrNull(log);
            if (tupleTypeAttachment != null)
            {
                // For example, an attachGuid of Guid.Empty gives true, and any real Guid gives
                // false.
                return tupleTypeAttachment.attachGuid == Guid.Empty;
            }

            return true;
        }
    }
}
