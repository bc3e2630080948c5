namespace NoahServerLib
{
    /// <summary>
    /// The server's connector: ListenWS listens for the server's clients until Close is called.
    /// </summary>
    public interface IServerConnector
    {
        void ListenWS();

        void Close();
    }
}
