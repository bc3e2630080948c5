namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A setup item of a manufacturer.
    /// </summary>
    public class ManufacturerSetup
    {
        public int ManufacturerID { get; set; }

        public string Key { get; set; }

        public byte[] SetupData { get; set; }
    }
}
