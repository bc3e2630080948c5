namespace Privevex.Noah.NoahServerRESTModel.Infrastructure
{
    /// <summary>
    /// Says which request model failed its checks and why.
    /// </summary>
    public class ModelValidationError
    {
        public ModelValidationError()
        {
        }

        public ModelValidationError(object model, string message)
        {
            Model = model;
            Message = message;
        }

        public object Model { get; set; }

        public string Message { get; set; }
    }
}
