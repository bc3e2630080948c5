namespace NoahDataObjects
{
    /// <summary>
    /// An action together with the patient it belongs to.
    /// </summary>
    public class ActionEx
    {
    }
}
