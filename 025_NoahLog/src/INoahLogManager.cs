namespace NoahLog
{
    /// <summary>
    /// Interface of the Noah log manager.
    /// </summary>
    public interface INoahLogManager
    {
        /// <summary>
        /// Raised when a log entry arrives.
        /// </summary>
        event LogNotifyHandler LogNotify;

        /// <summary>
        /// Raised when a session is closing.
        /// </summary>
        event DisconnectHandler Disconnecting;
    }
}
