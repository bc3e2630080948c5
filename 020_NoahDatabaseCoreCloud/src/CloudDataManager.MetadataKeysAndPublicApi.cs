/*
 * Declares static key holders for tenant, patient and user metadata, each with a fixed
 * MetadataType label and nested objects carrying Context and name strings. It also extends
 * CloudDataManager with async calls that go through the shared client and convert results with
 * nclconv into Noah4 or NoahGlobalObjects types. The list methods request pages at MaxLimit and
 * follow each Next token until it is empty, adding items to one list as they go. The write methods
 * convert a single reference or a whole collection and then post, put or delete it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Noah.Cloud.App.ApiClient;
using Noah.Cloud.App.Public.Model;
using NoahSystemCS_SharedLib;
using NoahGlobalObjects;
using NoahServerLib;
using System.Security.Cryptography;
using Polly;
using Noah.Cloud.Common.Public.Model;

namespace NoahDatabaseCoreCloud
{
    /// <summary>
    /// Groups the tenant-scoped metadata keys: MetadataType is the "Tenant" label, and each static
    /// member holds the Context and, where present, the Names strings for one area. These fields
    /// are static and not readonly, so any assignment is seen by the whole process.
    /// </summary>
    public static class TenantMetadataKeys
    {
        public static string MetadataType = "Tenant";
        public static TenantMetadataPreferences Preferences = new TenantMetadataPreferences();
        public static TenantMetadataPatients Patients = new TenantMetadataPatients();
        public static TenantMetadataClientSettings ClientSettings = new TenantMetadataClientSettings();
    }
    public class TenantMetadataPreferences
    {
        public string Context;
    }
    public class TenantMetadataPatients
    {
        public string Context;
        public TenantMetadataPatientsNames Names;
    }
    public class TenantMetadataPatientsNames
    {
        public string Categories;
    }
    public class TenantMetadataClientSettings
    {
        public string Context;
        public TenantMetadataClientSettingsNames Names;
    }
    public class TenantMetadataClientSettingsNames
    {
        public string FastViews;
        public string EditOldActions;
    }

    /// <summary>
    /// Has the same layout as the tenant keys but is internal, so only this assembly can read it;
    /// PatientData.Names uses the public PatientMetadataNames type.
    /// </summary>
    internal static class PatientMetadataKeys
    {
        public static string MetadataType = "Patient";
        public static PatientMetadataPatient Patient = new PatientMetadataPatient();
        public static PatientMetadataPatientCategories PatientCategories = new PatientMetadataPatientCategories();
        public static PatientMetadataWSI WSI = new PatientMetadataWSI();
        public static PatientMetadataPatientData PatientData = new PatientMetadataPatientData();
    }
    internal class PatientMetadataPatient
    {
        public string Context;
    }
    internal class PatientMetadataPatientCategories
    {
        public string Context;
    }
    internal class PatientMetadataWSI
    {
        public string Context;
        public PatientMetadataWSINames Names;
    }
    internal class PatientMetadataWSINames
    {
        public string BackEndSystemPatientId;
    }
    internal class PatientMetadataPatientData
    {
        public string Context;
        public PatientMetadataNames Names;
    }
    public class PatientMetadataNames
    {
        public string Photo;
    }

    /// <summary>
    /// Holds the user-scoped keys; ImportedValues carries two key names alongside its Context.
    /// </summary>
    public static class UserMetadataKeys
    {
        public static string MetadataType = "User";
        public static UserMetadataModuleSetups ModuleSetups = new UserMetadataModuleSetups();
        public static UserMetadataImportedValues ImportedValues = new UserMetadataImportedValues();
    }
    public class UserMetadataModuleSetups
    {
        public string Context;
    }
    public class UserMetadataImportedValues
    {
        public string Context;
        public string ImportedInitials;
        public string ImportedUserName;
    }

    /// <summary>
    /// Pairs an integer Id with a string Key.
    /// </summary>
    public class Entry
    {
        public Int32 Id { get; set; }
        public string Key { get; set; }
    }

    public partial class CloudDataManager : IDisposable
    {
        /// <summary>
        /// Copies only Name and SoftwareRevision from the client's version response into a new
        /// CloudVersionInfo.
        /// </summary>
        public async Task<CloudVersionInfo> GetVersionInfo()
        {
            CloudVersionInfo ret = new CloudVersionInfo();
            var info = await client.VersionAsync();
            ret.Name = info.Name;
            ret.SoftwareRevision = info.SoftwareRevision;
            return ret;
        }

        /// <summary>
        /// If the configuration call returns null, the DatabaseBlobs comes back with its default
        /// MaxSize and MaxCountPerMonth rather than throwing. Size maps to MaxSize and
        /// TransfersPerMonth maps to MaxCountPerMonth.
        /// </summary>
        public async Task<DatabaseBlobs> GetBlobSizeLimits()
        {
            DatabaseBlobs ret = new DatabaseBlobs();
            var limits = await client.ConfigurationAsync();
            if (null != limits)
            {
                ret.MaxSize = limits.Size;
                ret.MaxCountPerMonth = limits.TransfersPerMonth;
            }
            return ret;
        }

        /// <summary>
        /// Reads every page: the first request uses MaxLimit with no token, and each later request
        /// passes the previous Next token until it is null or empty. After each page the converter
        /// runs again over the whole list gathered so far, so the result covers all pages. For
        /// three pages that means three requests and three conversions, and only the last
        /// conversion, over every item, is returned.
        /// </summary>
        public async Task<Noah4PatientGroup[]> GetPatientGroupList()
        {
            List<PatientGroup> patientGroups = new List<PatientGroup>();

            var pagedCollection = await client.PatientGroupAsync(CloudClient.MaxLimit());
            foreach (PatientGroup patientGroup in pagedCollection.Items)
                patientGroups.Add(patientGroup);

            Noah4PatientGroup[] ret = nclconv.ToNoah4PatientGroups(patientGroups);

            while (!String.IsNullOrEmpty(pagedCollection.Next))
            {
                pagedCollection = await client.PatientGroupAsync(CloudClient.MaxLimit(), pagedCollection.Next);
                foreach (PatientGroup patientGroup in pagedCollection.Items)
                    patientGroups.Add(patientGroup);

                ret = nclconv.ToNoah4PatientGroups(patientGroups);
            }

            return ret;
        }

        /// <summary>
        /// Uses the same paging loop, filtered by userGuid in the fourth argument; the second
        /// argument stays null, and on later pages the Next token goes in the third position.
        /// </summary>
        public async Task<Noah4UserPatientGroup[]> GetUserPatientGroupList(Guid userGuid)
        {
            List<UserAccountPatientGroup> userPatientGroups = new List<UserAccountPatientGroup>();
            var pagedCollection = await client.UserAccountPatientGroupAsync(CloudClient.MaxLimit(), null, null, userGuid);
            foreach (UserAccountPatientGroup userPatientGroup in pagedCollection.Items)
                userPatientGroups.Add(userPatientGroup);

            Noah4UserPatientGroup[] ret = nclconv.ToNoah4UserPatientGroups(userPatientGroups);

            while (!String.IsNullOrEmpty(pagedCollection.Next))
            {
                pagedCollection = await client.UserAccountPatientGroupAsync(CloudClient.MaxLimit(), null, pagedCollection.Next, userGuid);
                foreach (UserAccountPatientGroup userPatientGroup in pagedCollection.Items)
                    userPatientGroups.Add(userPatientGroup);

                ret = nclconv.ToNoah4UserPatientGroups(userPatientGroups);
            }

            return ret;
        }

        /// <summary>
        /// Uses the same paging loop, filtered by patientGuid; on follow-up requests the Next token
        /// is the fourth argument, one position later than in the user query.
        /// </summary>
        public async Task<Noah4PatientPatientGroup[]> GetPatientPatientGroupList(Guid patientGuid)
        {
            List<PatientPatientGroup> patientPatientGroups = new List<PatientPatientGroup>();
            var pagedCollection = await client.PatientPatientGroupAsync(CloudClient.MaxLimit(), null, null, null, patientGuid);
            foreach (PatientPatientGroup patientPatientGroup in pagedCollection.Items)
                patientPatientGroups.Add(patientPatientGroup);

            Noah4PatientPatientGroup[] ret = nclconv.ToNoah4PatientPatientGroups(patientPatientGroups);

            while (!String.IsNullOrEmpty(pagedCollection.Next))
            {
                pagedCollection = await client.PatientPatientGroupAsync(CloudClient.MaxLimit(), null, null, pagedCollection.Next, patientGuid);
                foreach (PatientPatientGroup patientPatientGroup in pagedCollection.Items)
                    patientPatientGroups.Add(patientPatientGroup);

                ret = nclconv.ToNoah4PatientPatientGroups(patientPatientGroups);
            }
            return ret;
        }

        /// <summary>
        /// Converts the single reference and posts it as a new link.
        /// </summary>
        public async Task AddPatientPatientGroup(Noah4PatientPatientGroup reference)
        {
            PatientPatientGroup link = new PatientPatientGroup();
            link = nclconv.ToPatientPatientGroup(reference);
            await client.PatientPatientGroupPostAsync(link);
        }

        /// <summary>
        /// Converts the whole collection and sends it in one put request.
        /// </summary>
        public async Task SavePatientPatientGroups(Noah4PatientPatientGroups references)
        {
            var links = nclconv.ToPatientPatientGroups(references);
            await client.PatientPatientGroupPutAsync(links);
        }

        /// <summary>
        /// Builds the delete request from the converted reference itself, so that reference's
        /// fields identify the link to remove.
        /// </summary>
        public async Task RemovePatientPatientGroup(Noah4PatientPatientGroup reference)
        {
            PatientPatientGroup link = nclconv.ToPatientPatientGroup(reference);
            await client.PatientPatientGroupDeleteAsync(link);
        }

        /// <summary>
        /// Copies whatever the portal call returns into a new list, which the caller is free to
        /// modify.
        /// </summary>
        public async Task<ICollection<PortalInfo>> GetPortalInfoList()
        {
            List<PortalInfo> ret = new List<PortalInfo>();
            var portals = await client.PortalAsync();
            foreach (var item in portals)
                ret.Add(item);
            return ret;
        }

        /// <summary>
        /// Returns the client's Metadata model as it is, without conversion.
        /// </summary>
        private async Task<Noah.Cloud.App.Public.Model.Metadata> GetMetadata(Guid metadataGuid)
        {
            return await client.MetadataAsync(metadataGuid);
        }

        /// <summary>
        /// Fetches the cloud manufacturer by Guid and converts it to the NoahGlobalObjects type.
        /// </summary>
        private async Task<NoahGlobalObjects.Manufacturer> GetManufacturer(Guid manufacturerGuid)
        {
            Noah.Cloud.App.Public.Model.Manufacturer manufacturer = await client.ManufacturerAsync(manufacturerGuid);
            return nclconv.ToManufacturer(manufacturer);
        }

    }
}
