namespace Privevex.Noah.NoahServerRESTModel.Infrastructure
{
    /// <summary>
    /// The error model the exception filter answers with when an action throws.
    /// </summary>
    public class ExceptionResponce
    {
        public string Message { get; set; }

        public string Source { get; set; }

        public string StackTrace { get; set; }

        public string Type { get; set; }
    }
}
