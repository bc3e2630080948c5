namespace Privevex.Noah.NoahServerRESTModel.Infrastructure
{
    /// <summary>
    /// A 400 reply carrying the error of a request.
    /// </summary>
    public class ResourceErrorResponse<T>
    {
        public T Error { get; set; }
    }
}
