namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A global object: protocol.
    /// </summary>
    public class Protocol
    {
    }
}
