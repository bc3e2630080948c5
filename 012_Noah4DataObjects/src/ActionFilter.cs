namespace NoahDataObjects
{
    /// <summary>
    /// Selects which actions of a patient a query returns.
    /// </summary>
    public class ActionFilter
    {
    }
}
