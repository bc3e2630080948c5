namespace NoahServerLib
{
    /// <summary>
    /// A client connected to the server, as the server's managers and notifications see it.
    /// </summary>
    public interface INoahClient
    {
        void Notify( NotifyEventArgs args );
    }
}
