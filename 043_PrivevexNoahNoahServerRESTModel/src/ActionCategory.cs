namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A global object: action category.
    /// </summary>
    public class ActionCategory
    {
    }
}
