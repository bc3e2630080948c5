namespace RemotingTwoWay.App.Globals
{
    /// <summary>
    /// The object a server publishes for two-way remoting: a client hands in its callback.
    /// </summary>
    public interface IRemotingDistributableObject
    {
        int CallServerMethod(ICallback Callback);
    }
}
