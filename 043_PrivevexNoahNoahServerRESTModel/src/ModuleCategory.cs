namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A global object: module category.
    /// </summary>
    public class ModuleCategory
    {
    }
}
