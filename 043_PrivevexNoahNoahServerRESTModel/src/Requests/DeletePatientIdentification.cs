namespace Privevex.Noah.NoahServerRESTModel.Requests
{
    /// <summary>
    /// Body of a request.
    /// </summary>
    public class DeletePatientIdentification
    {
        public int ManufacturerID { get; set; }

        public string Identification { get; set; }
    }
}
