namespace NoahServerLib
{
    /// <summary>
    /// The manager that serves other server managers.
    /// </summary>
    public interface INoahServerSideManager
    {
    }
}
