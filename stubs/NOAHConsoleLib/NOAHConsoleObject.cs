// Stand-in for the console host library NOAHConsoleLib.Common: the console object the host hands
// to each plug-in, with the connection to the server the console is attached to.
namespace NOAHConsoleLib.Common
{
    public class ConnectionInfo
    {
        public string ServerName { get; set; }
    }

    public interface INOAHConsoleObject
    {
        ConnectionInfo ConnectionInfo { get; }
    }

    /// <summary>
    /// The host's console object: holds the connection the host gives it.
    /// </summary>
    public class NOAHConsoleObject : INOAHConsoleObject
    {
        public NOAHConsoleObject(ConnectionInfo connectionInfo)
        {
            ConnectionInfo = connectionInfo;
        }

        public ConnectionInfo ConnectionInfo { get; private set; }
    }
}
