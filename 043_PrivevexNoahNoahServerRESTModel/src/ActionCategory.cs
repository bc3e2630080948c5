namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A global object: action category.
    /// </summary>
    public class ActionCategory
    {
        public short Code { get; set; }

        public string Name { get; set; }
    }
}
