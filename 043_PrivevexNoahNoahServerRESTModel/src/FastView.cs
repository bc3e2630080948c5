namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// The fast view of an action.
    /// </summary>
    public class FastView
    {
    }
}
