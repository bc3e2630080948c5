namespace Privevex.Noah.NoahServerRESTModel.Responses
{
    /// <summary>
    /// Body of a reply.
    /// </summary>
    public class ValidateXMLFormatResponse
    {
        public bool IsValid { get; set; }
        public string[] Errors { get; set; }
    }
}
