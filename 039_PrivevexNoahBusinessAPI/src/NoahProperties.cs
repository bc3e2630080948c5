namespace Privevex.Noah.BusinessAPI
{
    /// <summary>
    /// Properties of the Noah server the client programs are connected to; set when the
    /// connection is made.
    /// </summary>
    public class NoahProperties
    {
        public NoahServerType ServerType { get; set; }
    }
}
