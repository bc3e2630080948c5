/*
 * Holds one patient's identity, name, birth date, sex and creation time as settable members, next
 * to column-name constants whose values equal their names after the col prefix. Nothing here reads
 * or checks the values. Unlike Action and Session, the class carries no Serializable attribute.
 */
using System;

namespace NoahDataObjects
{
    /// <summary>
    /// A patient. The col* constants are the names of the patient columns that searches and
    /// queries use.
    /// </summary>
    public class Patient
    {
        /// <summary>
        /// Many of these columns, such as the address, phone, clinician and SYNC_COUNTER ones, have
        /// no member in this class to take their value.
        /// </summary>
        public const string colPATIENT_ID = "PATIENT_ID";
        public const string colFIRST_NAME = "FIRST_NAME";
        public const string colLAST_NAME = "LAST_NAME";
        public const string colUSER_DEFINED_ID = "USER_DEFINED_ID";
        public const string colMEDICAL_RECORD_NUMBER = "MEDICAL_RECORD_NUMBER";
        public const string colSS_NUMBER = "SS_NUMBER";
        public const string colTREATING_CLINICIAN = "TREATING_CLINICIAN";
        public const string colREFERRING_CLINICIAN = "REFERRING_CLINICIAN";
        public const string colDIAGNOSTICIAN = "DIAGNOSTICIAN";
        public const string colSEX = "SEX";
        public const string colDATE_OF_BIRTH = "DATE_OF_BIRTH";
        public const string colADDRESS1 = "ADDRESS1";
        public const string colADDRESS2 = "ADDRESS2";
        public const string colCITY = "CITY";
        public const string colSTATE = "STATE";
        public const string colZIP = "ZIP";
        public const string colCOUNTRY = "COUNTRY";
        public const string colHOME_PHONE = "HOME_PHONE";
        public const string colCELL_PHONE = "CELL_PHONE";
        public const string colOFFICE_PHONE = "OFFICE_PHONE";
        public const string colEMAIL = "EMAIL";
        public const string colCREATION_DATE_TIME = "CREATION_DATE_TIME";
        public const string colSYNC_COUNTER = "SYNC_COUNTER";

        /// <summary>
        /// A public field rather than a property, so code that lists only properties misses the
        /// patient id.
        /// </summary>
        public int m_intN_PatientID;
        public Guid PatientGuid { get; set; }
        public string PatientNo { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Nullable, unlike CreateDate, which holds DateTime.MinValue until it is set.
        /// </summary>
        public DateTime? DateOfBirth { get; set; }
        /// <summary>
        /// A plain int with no enum bounding its values.
        /// </summary>
        public int Sex { get; set; }
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// Not 0 for a test patient.
        /// </summary>
        public int TestPatient { get; set; }
    }
}
