namespace Privevex.Noah.NoahServerRESTModel.Requests
{
    /// <summary>
    /// Body of a request.
    /// </summary>
    public class UpdatePatientSetup
    {
        public byte[] SetupData { get; set; }
    }
}
