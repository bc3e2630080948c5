namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A module setup stored for a patient.
    /// </summary>
    public class PatientSetup
    {
    }
}
