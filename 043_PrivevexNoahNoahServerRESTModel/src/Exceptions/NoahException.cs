using System;

namespace Privevex.Noah.NoahServerRESTModel.Exceptions
{
    /// <summary>
    /// An error the server reports on purpose; the exception filter names it in the reason phrase.
    /// </summary>
    [Serializable]
    public class NoahException : Exception
    {
        public NoahException(string message) : base(message)
        {
        }

        public NoahException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
