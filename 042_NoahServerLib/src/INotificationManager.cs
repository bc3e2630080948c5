namespace NoahServerLib
{
    /// <summary>
    /// Sends an event to the server's connected clients.
    /// </summary>
    public interface INotificationManager
    {
        void Notify( NotifyEventArgs args );
    }
}
