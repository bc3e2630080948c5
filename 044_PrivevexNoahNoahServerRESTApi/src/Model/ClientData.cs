namespace Privevex.Noah.NoahServerRESTApi.Model
{
    /// <summary>
    /// What the REST API keeps of a connected client, by its connection guid.
    /// </summary>
    public class ClientData
    {
    }
}
