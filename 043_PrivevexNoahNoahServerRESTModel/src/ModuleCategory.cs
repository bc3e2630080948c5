namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A global object: module category.
    /// </summary>
    public class ModuleCategory
    {
        public short Code { get; set; }

        public string Name { get; set; }
    }
}
