/*
 * Holds a copy of a Noah4Patient's fields for XML use. Each string property reads back as an empty
 * string instead of null, and a separate list holds Action4XML items. The constructor copies every
 * field except the action list from the source patient and keeps no reference to it. Properties
 * returns a fixed list of field names.
 */
using System;
using System.Collections.Generic;

namespace PatientManagerServer.ImportExport
{
	/// <summary>
	/// Has no access modifier, so it is internal to its assembly. It is a plain property bag with
	/// no validation in any setter.
	/// </summary>
	class Patient4XML
    {
        /// <summary>
        /// Backs the property named ID, which matches "ID" in the name list rather than this
        /// field's name.
        /// </summary>
        private int _PatientId;
        private short _ActivePatient;
        private Guid _PatientGUID;
        private string _PatientNo;
        private string _FirstName;
        private string _LastName;
        private string _MiddleName;
        private short _Gender;
        /// <summary>
        /// DateTime value with no null fallback. The constructor always assigns it from the source
        /// patient.
        /// </summary>
        private DateTime _BirthDate;
        private string _Address1;
        private string _Address2;
        private string _Address3;
        private DateTime _CreateDate;
        /// <summary>
        /// Plain int copied from the patient; this class does not resolve it to a user.
        /// </summary>
        private int _UserID;
        private string _Salutation;
        private string _Zip;
        private string _City;
        private string _CreatedBy;
        private string _Title;
        private string _Province;
        private string _Country;
        private string _HomePhone;
        private string _WorkPhone;
        private string _SSNumber;
        private string _EMail;
        private string _Insurance1;
        private string _Other1;
        private string _Insurance2;
        private string _Other2;
        private string _Referral;
        private string _Physician;
        private string _MobilePhone;
        /// <summary>
        /// Each instance starts with its own empty list, and the constructor does not add anything
        /// to it.
        /// </summary>
        private List<Action4XML> _ActionCollection = new List<Action4XML>();
        /// <summary>
        /// Field names in a fixed order that differs from the declaration order here; for example,
        /// Other1 follows Insurance2 and MobilePhone comes before Other2. It is built once per
        /// instance and never changed by this class.
        /// </summary>
        private List<string> propertyInfos = new List<string>()
        {
            "ID",
            "ActivePatient",
            "PatientGUID",
            "PatientNo",
            "FirstName",
            "LastName",
            "MiddleName",
            "Gender",
            "BirthDate",
            "Address1",
            "Address2",
            "Address3",
            "CreateDate",
            "UserID",
            "Salutation",
            "Zip",
            "City",
            "CreatedBy",
            "Title",
            "Province",
            "Country",
            "HomePhone",
            "WorkPhone",
            "SSNumber",
            "EMail",
            "PatientGroup",
            "Insurance1",
            "Insurance2",
            "Other1",
            "Referral",
            "Physician",
            "MobilePhone",
            "Other2"

        };

        /// <summary>
        /// A null patient throws NullReferenceException on the first assignment. Strings go through
        /// the setters unchanged, so nulls are stored as null and become empty only when read.
        /// </summary>
        public Patient4XML(NoahSystemCS_SharedLib.Noah4Patient patient)
        {
            this.ID = patient.ID;
            this.ActivePatient = patient.ActivePatient;
            this.PatientGUID = patient.PatientGUID;
            this.PatientNo = patient.PatientNo;
            this.FirstName = patient.FirstName;
            this.LastName = patient.LastName;
            this.MiddleName = patient.MiddleName;
            this.Gender = patient.Gender;
            this.BirthDate = patient.BirthDate;
            this.Address1 = patient.Address1;
            this.Address2 = patient.Address2;
            this.Address3 = patient.Address3;
            this.CreateDate = patient.CreateDate;
            this.UserID = patient.UserID;
            this.Salutation = patient.Salutation;
            this.Zip = patient.Zip;
            this.City = patient.City;
            this.CreatedBy = patient.CreatedBy;
            this.Title = patient.Title;
            this.Province = patient.Province;
            this.Country = patient.Country;
            this.HomePhone = patient.HomePhone;
            this.WorkPhone = patient.WorkPhone;
            this.SSNumber = patient.SSNumber;
            this.EMail = patient.EMail;
            this.Insurance1 = patient.Insurance1;
            this.Insurance2 = patient.Insurance2;
            this.Referral = patient.Referral;
            this.Physician = patient.Physician;
            this.MobilePhone = patient.MobilePhone;
            this.Other1 = patient.Other1;
            this.Other2 = patient.Other2;
        }


        /// <summary>
        /// The setter accepts any list, including null. Unlike the string properties, the getter
        /// returns the stored value unchanged, so null can be read back.
        /// </summary>
        public List<Action4XML> ActionsCollection
        {
            get { return _ActionCollection; }
            set { _ActionCollection = value; }
        }

        // NoahSystemCS_SharedLib.Noah4Patient Properties
        /// <summary>
        /// Property Id holds patient id
        /// </summary>
        public int ID
        {
            get { return _PatientId; }
            set { _PatientId = value; }
        }
        /// <summary>
        /// Stored as a short exactly as copied, with no conversion to bool.
        /// </summary>
        public short ActivePatient
        {
            get { return _ActivePatient; }
            set { _ActivePatient = value; }
        }
        /// <summary>
        /// Guid is a value type, so the copy carries the source's value, which is Guid.Empty if the
        /// source had none.
        /// </summary>
        public Guid PatientGUID
        {
            get { return _PatientGUID; }
            set { _PatientGUID = value; }
        }
        public string PatientNo
        {
            // For example, a patient with a null PatientNo keeps null in _PatientNo, and this
            // getter returns "".
            get
            {
                if (_PatientNo != null)
                    return _PatientNo;
                return string.Empty;
            }
            set { _PatientNo = value; }
        }
        public string FirstName
        {
            get
            {
                if (_FirstName != null)
                    return _FirstName;
                return string.Empty;
            }
            set { _FirstName = value; }
        }

        public string LastName
        {
            get
            {
                if (_LastName != null)
                    return _LastName;
                return string.Empty;
            }
            set { _LastName = value; }
        }
        public string MiddleName
        {
            get
            {
                if (_MiddleName != null)
                    return _MiddleName;
                return string.Empty;
            }
            set { _MiddleName = value; }
        }
        /// <summary>
        /// The raw short from the patient, with no mapping to names.
        /// </summary>
        public short Gender
        {
            get { return _Gender; }
            set { _Gender = value; }
        }
        /// <summary>
        /// Copied as is; a default DateTime in the source stays a default DateTime here.
        /// </summary>
        public DateTime BirthDate
        {
            get { return _BirthDate; }
            set { _BirthDate = value; }
        }
        public string Address1
        {
            get
            {
                if (_Address1 != null)
                    return _Address1;
                return string.Empty;
            }
            set { _Address1 = value; }
        }
        public string Address2
        {
            get
            {
                if (_Address2 != null)
                    return _Address2;
                return string.Empty;
            }
            set { _Address2 = value; }
        }
        public string Address3
        {
            get
            {
                if (_Address3 != null)
                    return _Address3;
                return string.Empty;
            }
            set { _Address3 = value; }
        }
        public DateTime CreateDate
        {
            get { return _CreateDate; }
            set { _CreateDate = value; }
        }
        /// <summary>
        /// Carries the source's UserID unchanged.
        /// </summary>
        public int UserID
        {
            get { return _UserID; }
            set { _UserID = value; }
        }
        public string Salutation
        {
            get
            {
                if (_Salutation != null)
                    return _Salutation;
                return string.Empty;
            }
            set { _Salutation = value; }
        }
        public string Zip
        {
            get
            {
                if (_Zip != null)
                    return _Zip;
                return string.Empty;
            }
            set { _Zip = value; }
        }
        public string City
        {
            get
            {
                if (_City != null)
                    return _City;
                return string.Empty;
            }
            set { _City = value; }
        }
        public string CreatedBy
        {
            // CreatedBy is copied like the other strings and reads back empty when it is null.
            get
            {
                if (_CreatedBy != null)
                    return _CreatedBy;
                return string.Empty;
            }
            set { _CreatedBy = value; }
        }
        public string Title
        {
            get
            {
                if (_Title != null)
                    return _Title;
                return string.Empty;
            }
            set { _Title = value; }
        }
        public string Province
        {
            get
            {
                if (_Province != null)
                    return _Province;
                return string.Empty;
            }
            set { _Province = value; }
        }
        public string Country
        {
            get
            {
                if (_Country != null)
                    return _Country;
                return string.Empty;
            }
            set { _Country = value; }
        }
        public string HomePhone
        {
            get
            {
                if (_HomePhone != null)
                    return _HomePhone;
                return string.Empty;
            }
            set { _HomePhone = value; }
        }
        public string WorkPhone
        {
            get
            {
                if (_WorkPhone != null)
                    return _WorkPhone;
                return string.Empty;
            }
            set { _WorkPhone = value; }
        }
        /// <summary>
        /// Reads back empty when unset, so a caller cannot tell a missing value from an empty one.
        /// </summary>
        public string SSNumber
        {
            get
            {
                if (_SSNumber != null)
                    return _SSNumber;
                return string.Empty;
            }
            set { _SSNumber = value; }
        }
        public string EMail
        {
            get
            {
                if (_EMail != null)
                    return _EMail;
                return string.Empty;
            }
            set { _EMail = value; }
        }
        public string Insurance1
        {
            get
            {
                if (_Insurance1 != null)
                    return _Insurance1;
                return string.Empty;
            }
            set { _Insurance1 = value; }

        }
        public string Insurance2
        {
            get
            {
                if (_Insurance2 != null)
                    return _Insurance2;
                return string.Empty;
            }
            set { _Insurance2 = value; }

        }
        public string Referral
        {
            get
            {
                if (_Referral != null)
                    return _Referral;
                return string.Empty;
            }
            set { _Referral = value; }

        }
        public string Physician
        {
            get
            {
                if (_Physician != null)
                    return _Physician;
                return string.Empty;
            }
            set { _Physician = value; }
        }
        public string Other1
        {
            get
            {
                if (_Other1 != null)
                    return _Other1;
                return string.Empty;
            }
            set { _Other1 = value; }

        }
        public string Other2
        {
            get
            {
                if (_Other2 != null)
                    return _Other2;
                return string.Empty;
            }
            set { _Other2 = value; }

        }

        /// <summary>
        /// Follows the same null-to-empty rule as the other strings, even though it is declared
        /// after Other2.
        /// </summary>
        public string MobilePhone
        {
            get
            {
                if (_MobilePhone != null)
                    return _MobilePhone;
                return string.Empty;
            }
            set { _MobilePhone = value; }
        }

        /// <summary>
        /// Returns the instance's own list rather than a copy, so changes a caller makes to it are
        /// seen by later readers of this object.
        /// </summary>
        public List<string> Properties
        {
            get
            {
                return this.propertyInfos;
            }
        }
    }
}
