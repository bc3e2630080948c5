/*
 * Plain data carriers for patient merge records, timestamped messages, and mobile app modules with
 * their permissions. Each type keeps private backing fields behind public get/set properties, with
 * no validation, defaults or logic, so whatever a caller assigns is stored as is. The types relate
 * only through shared integer ID fields such as ModuleID and the patient ID/GUID pairs, and
 * nothing in these classes checks that those values match.
 */
using System;
using Privevex.Noah.Public.Model;

namespace NoahDataObjects
{
    // Represents a duplicate patient record that has been merged into a master patient
    public class MergeDuplicate
    {
        /// <summary>
        /// No field is initialised here, so a new instance holds 0 for every int and Guid.Empty for
        /// the GUID until a setter is called.
        /// </summary>
        private int _ID;
        /// <summary>
        /// Kept as a bare int; no reference to a MergeMaster instance is held or checked.
        /// </summary>
        private int _MergeMasterID;
        private int _PatientID;
        private Guid _PatientGUID;

        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public int MergeMasterID
        {
            get { return _MergeMasterID; }
            set { _MergeMasterID = value; }
        }

        public int PatientID
        {
            get { return _PatientID; }
            set { _PatientID = value; }
        }

        public Guid PatientGUID
        {
            get { return _PatientGUID; }
            set { _PatientGUID = value; }
        }
    }

    // Represents a master patient record that duplicates have been merged into
    public class MergeMaster
    {
        private int _ID;
        private int _PatientID;
        private Guid _PatientGUID;
        /// <summary>
        /// Holds DateTime.MinValue if never assigned, and no DateTimeKind or time zone is applied
        /// by this class.
        /// </summary>
        private DateTime _CreateDate;

        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public int PatientID
        {
            get { return _PatientID; }
            set { _PatientID = value; }
        }

        public Guid PatientGUID
        {
            get { return _PatientGUID; }
            set { _PatientGUID = value; }
        }

        public DateTime CreateDate
        {
            get { return _CreateDate; }
            set { _CreateDate = value; }
        }
    }

    // Timestamped message data object
    public class Message
    {
        private int _ID;
        private DateTime _ReportDateTime;
        /// <summary>
        /// Both string identifiers start as null, so code reading MessageId or ShortMessageId must
        /// handle an unset value.
        /// </summary>
        private string _MessageId;
        private string _ShortMessageId;
        /// <summary>
        /// MessageGroup and Severity are raw ints with no range enforced here.
        /// </summary>
        private int _MessageGroup;
        private int _Severity;

        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public DateTime ReportDateTime
        {
            get { return _ReportDateTime; }
            set { _ReportDateTime = value; }
        }

        public string MessageId
        {
            get { return _MessageId; }
            set { _MessageId = value; }
        }

        public string ShortMessageId
        {
            get { return _ShortMessageId; }
            set { _ShortMessageId = value; }
        }

        public int MessageGroup
        {
            get { return _MessageGroup; }
            set { _MessageGroup = value; }
        }

        public int Severity
        {
            get { return _Severity; }
            set { _Severity = value; }
        }
    }

    // MobileApp data object
    public class MobileApp
    {
        private int _ModuleID;
        private string _Version;
        /// <summary>
        /// An unset enum field holds the value 0 of its type, whether or not that type defines a
        /// member for 0.
        /// </summary>
        private AppType _MobileAppType;
        private string _Name;
        private AcceptState _AcceptState;
        /// <summary>
        /// Requirement lists are kept as opaque strings whose format is left to the code that fills
        /// them, and they stay null until set.
        /// </summary>
        private string _ActiveRequirements;
        private string _PendingRequirements;

        public int ModuleID
        {
            get { return _ModuleID; }
            set { _ModuleID = value; }
        }

        public string Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        public AppType MobileAppType
        {
            get { return _MobileAppType; }
            set { _MobileAppType = value; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public AcceptState AcceptState
        {
            get { return _AcceptState; }
            set { _AcceptState = value; }
        }

        public string ActiveRequirements
        {
            get { return _ActiveRequirements; }
            set { _ActiveRequirements = value; }
        }

        public string PendingRequirements
        {
            get { return _PendingRequirements; }
            set { _PendingRequirements = value; }
        }
    }

    // MobileAppPermission data object
    public class MobileAppPermission
    {
        private int _ID;
        /// <summary>
        /// Shares its name and type with MobileApp.ModuleID, but this object holds no reference to
        /// a MobileApp.
        /// </summary>
        private int _ModuleID;
        private int _PermissionID;

        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public int ModuleID
        {
            get { return _ModuleID; }
            set { _ModuleID = value; }
        }

        public int PermissionID
        {
            get { return _PermissionID; }
            set { _PermissionID = value; }
        }
    }
}
