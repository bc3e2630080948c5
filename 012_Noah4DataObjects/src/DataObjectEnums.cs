namespace NoahDataObjects
{
    /// <summary>
    /// The kind of value an app permission carries (AppPermission.Type).
    /// </summary>
    public enum DataType
    {
        String,
        Integer,
        Boolean,
        DateTime
    }

    /// <summary>
    /// Whether the requirements of a mobile app have been accepted (MobileApp.AcceptState).
    /// </summary>
    public enum AcceptState
    {
        Pending,
        Accepted,
        Rejected
    }
}
