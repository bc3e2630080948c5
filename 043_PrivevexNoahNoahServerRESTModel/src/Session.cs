namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A session of a patient.
    /// </summary>
    public class Session
    {
    }
}
