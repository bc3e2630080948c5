/*
 * Describes, as plain properties, further tenant data the API returns or accepts. It covers
 * configuration records with free-form values, manufacturer setups, app permissions, global list
 * entries and files, version details, blob limits, portals, activity log records and a login check
 * request. Create requests carry only the fields a client supplies. Each PagedCollectionOf class
 * fixes the element type of the generic PagedCollection.
 */
using System;
using System.Collections.Generic;
using Noah.Cloud.Common.Public.Model;

namespace Noah.Cloud.App.Public.Model
{
    /// <summary>
    /// A configuration record of the tenant: its key, the type of its values and the values.
    /// </summary>
    public class ConfigurationEntry
    {
        public int Id { get; set; }
        public string Key { get; set; }
        public string ObjectType { get; set; }
        /// <summary>
        /// Maps value names to values of any type. It starts empty, so a new entry never has a null
        /// map unless one is assigned.
        /// </summary>
        public Dictionary<string, object> ObjectValue { get; set; } = new Dictionary<string, object>();
        public DateTime DateSaved { get; set; }
    }

    public class CreateConfigurationRequest
    {
        public string Key { get; set; }
        /// <summary>
        /// Has no initializer, so it is null unless the caller sets it.
        /// </summary>
        public Dictionary<string, object> ObjectValue { get; set; }
    }

    public class PagedCollectionOfConfigurationEntry : PagedCollection<ConfigurationEntry>
    {
    }

    public class ManufacturerSetup
    {
        public int ManufacturerCode { get; set; }
        public string Key { get; set; }
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// Carries no ManufacturerCode; the request holds only the key and the data bytes.
    /// </summary>
    public class CreateManufacturerSetupRequest
    {
        public string Key { get; set; }
        public byte[] Data { get; set; }
    }

    public class PagedCollectionOfManufacturerSetup : PagedCollection<ManufacturerSetup>
    {
    }

    public class AppPermission
    {
        public int LegacyId { get; set; }
        public string Name { get; set; }
        public int DataType { get; set; }
        public bool Required { get; set; }
        public bool Default { get; set; }
        public bool ReadOnly { get; set; }
        /// <summary>
        /// MinLength and MaxLength give the allowed length of the permission's value.
        /// </summary>
        public int MinLength { get; set; }
        public int MaxLength { get; set; }
    }

    public class PagedCollectionOfAppPermission : PagedCollection<AppPermission>
    {
    }

    /// <summary>
    /// An entry of a global list (action categories, data types, module categories, protocols,
    /// manufacturers): its code and name; data types also name their formats.
    /// </summary>
    public class GlobalListItem
    {
        public int Code { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Has no initializer, so it is null unless set.
        /// </summary>
        public ICollection<int> Formats { get; set; }
    }

    public class PagedCollectionOfGlobalListItem : PagedCollection<GlobalListItem>
    {
    }

    public class NoahGlobalFile
    {
        public int FileType { get; set; }
        public int Version { get; set; }
        public byte[] Data { get; set; }
    }

    public class VersionInfo
    {
        public string Name { get; set; }
        public string SoftwareRevision { get; set; }
    }

    public class NoahBlobSizeLimits
    {
        /// <summary>
        /// Size is a long, so it can hold values beyond the int range.
        /// </summary>
        public long Size { get; set; }
        public int TransfersPerMonth { get; set; }
    }

    public class Portal
    {
        public string Name { get; set; }
        public string Url { get; set; }
    }

    public class ActivityLogRecord
    {
        public DateTime Time { get; set; }
        public int UserLegacyId { get; set; }
        public int PatientLegacyId { get; set; }
        public string Event { get; set; }
    }

    public class ValidateLoginRequest
    {
        public Guid TenantId { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Holds password hash bytes, not the password text.
        /// </summary>
        public byte[] PasswordHash { get; set; }
    }
}
