/*
 * Cloud patient records and their request bodies: the patient, its manufacturer-coded
 * identifications, context/name/value metadata, comments and module setups. Read types pair with
 * Create or Update requests that hold only the fields a caller sets, so none of the requests
 * carries Guid, CreateDate, LastModifiedDate or ETag. Identifications and metadata point at a
 * patient by PatientGuid, while comments and setups point at it by the integer PatientLegacyId.
 * Paged lists are subclasses of PagedCollection<T> that add no members.
 */
using System;
using Noah.Cloud.Common.Public.Model;

namespace Noah.Cloud.App.Public.Model
{
    /// <summary>
    /// A patient of the cloud database. LegacyId is the integer id Noah 4 clients know it by.
    /// </summary>
    public class Patient
    {
        public Guid Guid { get; set; }
        public int LegacyId { get; set; }
        public string PatientNo { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public int Gender { get; set; }
        /// <summary>
        /// Starts true on a new instance, so a patient built in code without setting it counts as
        /// active.
        /// </summary>
        public bool Active { get; set; } = true;
        public DateTime CreateDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public string ETag { get; set; }
    }

    public class CreatePatientRequest
    {
        /// <summary>
        /// Nullable here, unlike Patient.LegacyId, so a create request may leave the legacy id
        /// unset.
        /// </summary>
        public int? LegacyId { get; set; }
        public string PatientNo { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public int Gender { get; set; }
    }

    /// <summary>
    /// Same fields as CreatePatientRequest without LegacyId; Active is absent, so this request
    /// cannot change it.
    /// </summary>
    public class UpdatePatientRequest
    {
        public string PatientNo { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public int Gender { get; set; }
    }

    /// <summary>
    /// Adds no members to UpdatePatientRequest, so the two serialize to the same fields.
    /// </summary>
    public class UpdatePatientLegacyRequest : UpdatePatientRequest
    {
    }

    /// <summary>
    /// Closing the generic type in a named class gives the paged patient list a non-generic name;
    /// Items starts as an empty list from the base.
    /// </summary>
    public class PagedCollectionOfPatient : PagedCollection<Patient>
    {
    }

    public class PatientGroup
    {
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public bool IsDefault { get; set; }
    }

    public class PatientIdentification
    {
        public Guid PatientGuid { get; set; }
        public int ManufacturerCode { get; set; }
        public string Identification { get; set; }
    }

    public class CreatePatientIdentificationRequest
    {
        public int ManufacturerCode { get; set; }
        public string Identification { get; set; }
    }

    public class PagedCollectionOfPatientIdentification : PagedCollection<PatientIdentification>
    {
    }

    public class PatientMetadata
    {
        public Guid Id { get; set; }
        public Guid PatientGuid { get; set; }
        public string Context { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class CreatePatientMetadataRequest
    {
        public string Context { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class UpdatePatientMetadataRequest
    {
        public string Value { get; set; }
    }

    public class PatientComment
    {
        public int PatientLegacyId { get; set; }
        public int Format { get; set; }
        public string Comment { get; set; }
    }

    public class PatientCommentLegacyRequest
    {
        public int Format { get; set; }
        public string Comment { get; set; }
    }

    public class PatientSetup
    {
        public int PatientLegacyId { get; set; }
        public int ModuleId { get; set; }
        public int ModuleGroup { get; set; }
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// Gives only ModuleId and Data; the PatientLegacyId and ModuleGroup of a PatientSetup are not
    /// in this body.
    /// </summary>
    public class CreatePatientSetupLegacyRequest
    {
        public int ModuleId { get; set; }
        public byte[] Data { get; set; }
    }

    public class UpdatePatientSetupLegacyRequest
    {
        public byte[] Data { get; set; }
    }

    public class PagedCollectionOfPatientSetup : PagedCollection<PatientSetup>
    {
    }
}
