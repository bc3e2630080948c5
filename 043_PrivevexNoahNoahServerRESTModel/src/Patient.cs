namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A patient, as the patients routes send and take it.
    /// </summary>
    public class Patient
    {
    }
}
