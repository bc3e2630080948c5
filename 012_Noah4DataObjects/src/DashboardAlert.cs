/*
 * Carries one dashboard alert between the table sketched below and its callers. It holds alert and
 * patient ids, text and link fields, module routing data, timestamps, priority and assignee.
 * Columns the sketch marks NULL are strings or nullable value types here. NOT NULL columns use
 * plain value types.
 */
using System;


namespace NoahDataObjects
{
    /*    CREATE TABLE DashboardAlert(
            AlertGUID                   UNIQUEIDENTIFIER   ,
            NotificationActionID        INT                ,
            Category                    NVARCHAR(255)      NULL,
            Description                 NVARCHAR(3000)      NULL,
            PatientGUID                 UNIQUEIDENTIFIER   ,
            ActionID                    INT                NULL,
            Url                         NVARCHAR(1000)     NULL,
            ModuleID                    INT                NULL,
            ModuleParameter             NVARCHAR(1000)     NULL,
            [Group]                     UNIQUEIDENTIFIER   NULL,
            AppModuleID                 INT                NOT NULL,
            ReceivedUtc                 DATETIME           NOT NULL,
            LastModifiedUtc             DATETIME           NOT NULL,
            Priority                    INT                NOT NULL default 1,
            AssigneeUserID              INT                null
            )  
      * */
    public class DashboardAlert
    {
        /// <summary>
        /// Unlike Group, this id and PatientGUID are non-nullable Guids, so neither can hold null.
        /// </summary>
        Guid _alertGUID;
        public Guid AlertGUID
        {
            get { return _alertGUID; }
            set { _alertGUID = value; }
        }

        /// <summary>
        /// This property is nullable even though the table sketch gives this column no NULL marker.
        /// </summary>
        int? _notificationActionID;
        public int? NotificationActionID
        {
            get { return _notificationActionID; }
            set { _notificationActionID = value; }
        }

        string _category;
        public string Category
        {
            get { return _category; }
            set { _category = value; }
        }

        string _description;
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        Guid _patientGUID;
        public Guid PatientGUID
        {
            get { return _patientGUID; }
            set { _patientGUID = value; }
        }

        /// <summary>
        /// ActionID, ModuleID and AssigneeUserID are int? so that a NULL column can be held as null
        /// rather than as 0.
        /// </summary>
        int? _actionID;
        public int? ActionID
        {
            get { return _actionID; }
            set { _actionID = value; }
        }

        string _url;
        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        int? _moduleID;
        public int? ModuleID
        {
            get { return _moduleID; }
            set { _moduleID = value; }
        }

        string _moduleParameter;
        public string ModuleParameter
        {
            get { return _moduleParameter; }
            set { _moduleParameter = value; }
        }

        /// <summary>
        /// In the table sketch, Group is bracketed because GROUP is a SQL keyword; the C# property
        /// needs no escaping.
        /// </summary>
        Guid? _group;
        public Guid? Group
        {
            get { return _group; }
            set { _group = value; }
        }

        int _appModuleID;
        public int AppModuleID
        {
            get { return _appModuleID; }
            set { _appModuleID = value; }
        }

        /// <summary>
        /// The UTC meaning comes only from the names. Nothing here sets or checks DateTime.Kind, so
        /// it depends on whoever assigns ReceivedUtc and LastModifiedUtc.
        /// </summary>
        DateTime _receivedUtc;
        public DateTime ReceivedUtc
        {
            get { return _receivedUtc; }
            set { _receivedUtc = value; }
        }

        DateTime _lastModifiedUtc;
        public DateTime LastModifiedUtc
        {
            get { return _lastModifiedUtc; }
            set { _lastModifiedUtc = value; }
        }

        /// <summary>
        /// The table default of 1 applies only when a row is inserted without a value. A new
        /// instance here starts at 0 until Priority is set.
        /// </summary>
        int _priority;
        public int Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }

        int? _assigneeUserID;
        public int? AssigneeUserID
        {
            get { return _assigneeUserID; }
            set { _assigneeUserID = value; }
        }

        /// <summary>
        /// IsRead and IconUrl have no column in the table sketch, and nothing in this class fills
        /// them.
        /// </summary>
        bool _isRead;
        public bool IsRead
        {
            get { return _isRead; }
            set { _isRead = value; }
        }
        string _iconURL;

        public string IconUrl
        {
            get { return _iconURL; }
            set { _iconURL = value; }
        }
    }
}
