namespace Privevex.Noah.DataManageService.V231
{
    /// <summary>
    /// An action (session entry) of the selected patient as the audiogram module holds it.
    /// </summary>
    public class NoahActionModel
    {
    }

    /// <summary>
    /// The patient the audiogram module works on.
    /// </summary>
    public class NoahPatientModel
    {
    }
}
