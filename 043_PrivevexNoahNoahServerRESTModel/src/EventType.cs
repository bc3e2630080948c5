namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// The kind of event the server sends to its clients.
    /// </summary>
    public enum EventType
    {
    }
}
