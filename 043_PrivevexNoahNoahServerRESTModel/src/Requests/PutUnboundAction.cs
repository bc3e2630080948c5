namespace Privevex.Noah.NoahServerRESTModel.Requests
{
    /// <summary>
    /// Body of a request.
    /// </summary>
    public class PutUnboundAction
    {
        public byte[] PublicData { get; set; }
        public byte[] PrivateData { get; set; }
    }
}
