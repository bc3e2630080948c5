namespace NoahLog
{
    /// <summary>
    /// A client attached to the log server (INoahLogServer.AttachClient); it is handed each entry.
    /// </summary>
    public interface ILogClient
    {
        void Notify(NoahLogEntry entry);
    }

    /// <summary>
    /// Handler of INoahLogManager.LogNotify.
    /// </summary>
    public delegate void LogNotifyHandler(NoahLogEntry entry);

    /// <summary>
    /// Handler of INoahLogManager.Disconnecting.
    /// </summary>
    public delegate void DisconnectHandler();
}
