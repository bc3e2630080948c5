using System;

namespace NoahDataObjects
{
    /// <summary>
    /// An action of a session. The col* constants are the names of the action columns that
    /// queries select.
    /// </summary>
    [Serializable]
    public class Action
    {
        public const string colSESSION_ID = "SESSION_ID";
        public const string colSESSION_SEQ = "SESSION_SEQ";
        public const string colACTION_TYPE = "ACTION_TYPE";
        public const string colSTART_DATE_TIME = "START_DATE_TIME";

        public int ActionID { get; set; }
        public Guid ActionGuid { get; set; }
        public int SessionID { get; set; }
        public int ModuleID { get; set; }
        public int DataType { get; set; }
        public int DataFmtStd { get; set; }
        public string Description { get; set; }
        public DateTime ActionDate { get; set; }
        public DateTime LastModifiedDate { get; set; }

        /// <summary>
        /// Not 0 when the action is bound to another one.
        /// </summary>
        public int BoundTo { get; set; }
    }
}
