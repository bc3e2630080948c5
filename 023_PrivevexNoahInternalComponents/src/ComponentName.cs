namespace Privevex.Noah.InternalComponents
{
    /// <summary>
    /// The component whose printout is being configured.
    /// </summary>
    public enum ComponentName
    {
        Audiogram
    }
}
