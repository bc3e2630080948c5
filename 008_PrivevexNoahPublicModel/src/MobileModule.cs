namespace Privevex.Noah.Public.Model
{
    /// <summary>
    /// The module number a mobile app sends; the source names none of the modules.
    /// </summary>
    public enum MobileModule
    {
    }
}
