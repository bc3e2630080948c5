namespace NoahServerLib
{
    /// <summary>
    /// The server's database manager (patients, sessions, actions).
    /// </summary>
    public interface INoahDataManager
    {
    }
}
