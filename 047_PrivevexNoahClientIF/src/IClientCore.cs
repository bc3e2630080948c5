namespace Privevex.Noah.ClientIF
{
    /// <summary>
    /// The client's view of its Noah server: the server it is set to and the connection to it.
    /// </summary>
    public interface IClientCore
    {
        /// <summary>
        /// The server the client is set to (registry value ServerName), "localhost" when none is.
        /// </summary>
        string ServerName { get; }

        /// <summary>
        /// The server's port (registry value ServerPort), the server's default remoting port when
        /// none is set.
        /// </summary>
        int ServerPort { get; }

        /// <summary>
        /// Opens a connection to the server and closes it again; throws when the server does not
        /// accept it within timeout milliseconds.
        /// </summary>
        void ConnectServer(string serverName, int port, int timeout);
    }
}
