/*
 * A flat, serializable patient record: identity, owner and audit fields, then names, birth date
 * and gender, address, phone numbers, and other contact, insurance and free text fields, all as
 * settable properties.
 */
namespace NoahSystemCS_SharedLib
{
    /// <summary>
    /// A Noah 4 patient record as the server's data interfaces pass it.
    /// </summary>
    [System.Serializable]
    public class Noah4Patient
    {
        /// <summary>
        /// An explicit parameterless constructor lets serializers and object initializers build an
        /// empty record and fill it property by property.
        /// </summary>
        public Noah4Patient() { }

        /// <summary>
        /// Records that point at a patient by an int, such as sessions, comments and module setup
        /// data, carry this ID; records keyed by a Guid, such as patient group membership, carry
        /// PatientGUID.
        /// </summary>
        public int ID { get; set; }
        public System.Guid PatientGUID { get; set; }
        public string PatientNo { get; set; }
        public short ActivePatient { get; set; }
        public int UserID { get; set; }
        public string CreatedBy { get; set; }
        public System.DateTime CreateDate { get; set; }
        public System.DateTime LastModifiedDate { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public short Gender { get; set; }
        public System.DateTime BirthDate { get; set; }
        public string Salutation { get; set; }
        public string Title { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Province { get; set; }
        public string Zip { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string HomePhone { get; set; }
        public string WorkPhone { get; set; }
        public string MobilePhone { get; set; }
        public string SSNumber { get; set; }
        public string EMail { get; set; }
        public string Insurance1 { get; set; }
        public string Insurance2 { get; set; }
        public string Referral { get; set; }
        public string Physician { get; set; }
        public string Other1 { get; set; }
        public string Other2 { get; set; }
    }
}
