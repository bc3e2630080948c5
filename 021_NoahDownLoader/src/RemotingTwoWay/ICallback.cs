namespace RemotingTwoWay.App.Globals
{
    /// <summary>
    /// Implemented by a remoting client (as a MarshalByRefObject) so the server can report back to it.
    /// </summary>
    public interface ICallback
    {
        void HandleToClient(string eventType, string text);
    }
}
