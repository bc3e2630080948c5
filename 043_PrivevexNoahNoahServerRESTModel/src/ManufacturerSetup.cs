namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A setup item of a manufacturer.
    /// </summary>
    public class ManufacturerSetup
    {
    }
}
