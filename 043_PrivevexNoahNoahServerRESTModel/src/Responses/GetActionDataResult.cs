namespace Privevex.Noah.NoahServerRESTModel.Responses
{
    /// <summary>
    /// Body of a reply.
    /// </summary>
    public class GetActionDataResult
    {
        public byte[] PublicData { get; set; }
        public byte[] PrivateData { get; set; }
    }
}
