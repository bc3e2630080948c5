namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// An action not bound to a session.
    /// </summary>
    public class UnBoundAction
    {
        public int ActionID { get; set; }
    }
}
