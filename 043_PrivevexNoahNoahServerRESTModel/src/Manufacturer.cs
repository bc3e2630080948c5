namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A manufacturer supported by the server.
    /// </summary>
    public class Manufacturer
    {
    }
}
