namespace Common.MobileApp
{
    /// <summary>
    /// A mobile app present on the server, with its metadata.
    /// </summary>
    public class MobileApp
    {
    }
}
