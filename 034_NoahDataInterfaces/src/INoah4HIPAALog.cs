namespace NoahDataInterfaces
{
    /// <summary>
    /// The HIPAA log of a Noah 4 database interface: a data connector assembly implements it and
    /// the server loads it from the database interface folder.
    /// </summary>
    public interface INoah4HIPAALog
    {
    }
}
