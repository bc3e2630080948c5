namespace NoahDataObjects
{
    /// <summary>
    /// An action that belongs to no session yet.
    /// </summary>
    public class UnBoundAction
    {
        public int ActionID { get; set; }
    }
}
