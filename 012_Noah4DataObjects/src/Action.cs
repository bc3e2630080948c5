namespace NoahDataObjects
{
    /// <summary>
    /// An action of a session. The col* constants are the names of the action columns that
    /// queries select.
    /// </summary>
    public class Action
    {
        public const string colSESSION_ID = "SESSION_ID";
        public const string colSESSION_SEQ = "SESSION_SEQ";
        public const string colACTION_TYPE = "ACTION_TYPE";
        public const string colSTART_DATE_TIME = "START_DATE_TIME";
    }
}
