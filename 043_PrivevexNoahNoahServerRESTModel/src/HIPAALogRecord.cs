namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A record of the HIPAA log.
    /// </summary>
    public class HIPAALogRecord
    {
    }
}
