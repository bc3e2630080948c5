namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A global object: protocol.
    /// </summary>
    public class Protocol
    {
        public short Code { get; set; }

        public string Name { get; set; }
    }
}
