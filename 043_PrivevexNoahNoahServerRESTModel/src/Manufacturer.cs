namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A manufacturer supported by the server.
    /// </summary>
    public class Manufacturer
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
