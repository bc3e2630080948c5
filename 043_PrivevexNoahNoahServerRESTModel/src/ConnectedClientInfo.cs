namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A client connected to the server.
    /// </summary>
    public class ConnectedClientInfo
    {
    }
}
