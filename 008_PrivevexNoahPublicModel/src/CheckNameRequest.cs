namespace Privevex.Noah.Public.Model
{
    /// <summary>
    /// Asks whether Name is free for an object of type TypeId other than the one with Id.
    /// </summary>
    public class CheckNameRequest
    {
        public string Name { get; set; }

        public int Id { get; set; }

        public int TypeId { get; set; }
    }
}
