namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// An action of a session, as the actions routes send it.
    /// </summary>
    public class Action
    {
    }
}
