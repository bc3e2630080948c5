namespace Privevex.Noah.NoahServerRESTModel.Responses
{
    /// <summary>
    /// Body of a reply.
    /// </summary>
    public class GetUnBoundActionDataResult
    {
    }
}
