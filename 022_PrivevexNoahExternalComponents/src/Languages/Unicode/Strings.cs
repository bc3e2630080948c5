/*
 * Maps text ids to the English display texts of the patient members. PrintConfiguration builds
 * each id by putting "PatientMember" before a PatientMemberName name and looks the text up here. A
 * member with no entry makes the dictionary indexer throw KeyNotFoundException.
 */
using System.Collections.Generic;

namespace Privevex.Noah.ExternalComponents.Languages.Unicode
{
    /// <summary>
    /// Display texts of the patient members, by text id (PrintConfiguration.PossiblePatientUnicodeTexts).
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// Keys must match the built ids exactly. For example, LastName gives
        /// "PatientMemberLastName", which maps to "Last name", so the LastNameCommaFirstName format
        /// text reads "Last name, First name". Selection, the default of every printed field, maps
        /// to an empty text.
        /// </summary>
        public static readonly Dictionary<string, string> UNICODE_MAP = new Dictionary<string, string>
        {
            { "PatientMemberId", "ID" },
            { "PatientMemberAddress1", "Address 1" },
            { "PatientMemberAddress2", "Address 2" },
            { "PatientMemberAddress3", "Address 3" },
            { "PatientMemberBirthDate", "Birth date" },
            { "PatientMemberCity", "City" },
            { "PatientMemberCountry", "Country" },
            { "PatientMemberCreateDate", "Create date" },
            { "PatientMemberCreatedBy", "Created by" },
            { "PatientMemberEmail", "E-mail" },
            { "PatientMemberFirstName", "First name" },
            { "PatientMemberGender", "Gender" },
            { "PatientMemberGuid", "GUID" },
            { "PatientMemberHomeTelephone", "Home telephone" },
            { "PatientMemberInsurance1", "Insurance 1" },
            { "PatientMemberInsurance2", "Insurance 2" },
            { "PatientMemberLastName", "Last name" },
            { "PatientMemberMiddleName", "Middle name" },
            { "PatientMemberMobileTelephone", "Mobile telephone" },
            { "PatientMemberNumber", "Number" },
            { "PatientMemberOther1", "Other 1" },
            { "PatientMemberOther2", "Other 2" },
            { "PatientMemberPhysician", "Physician" },
            { "PatientMemberPostalCode", "Postal code" },
            { "PatientMemberProvince", "Province" },
            { "PatientMemberReferral", "Referral" },
            { "PatientMemberSalutation", "Salutation" },
            { "PatientMemberSSNumber", "SS number" },
            { "PatientMemberTitle", "Title" },
            { "PatientMemberWorkTelephone", "Work telephone" },
            { "PatientMemberSelection", string.Empty }
        };
    }
}
