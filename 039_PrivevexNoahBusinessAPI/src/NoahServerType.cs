namespace Privevex.Noah.BusinessAPI
{
    /// <summary>
    /// The kind of Noah server a client program is connected to.
    /// </summary>
    public enum NoahServerType
    {
        Noah,
        NoahES
    }
}
