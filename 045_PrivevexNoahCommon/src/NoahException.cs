using System;

namespace Privevex.Noah.Common
{
    /// <summary>
    /// An error the product itself reports, as opposed to an unhandled one.
    /// </summary>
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
