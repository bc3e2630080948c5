using System;

namespace Privevex.Noah
{
    /// <summary>
    /// An error of the business API, e.g. a manufacturer or configuration the server does not hold.
    /// </summary>
    [Serializable]
    public class NoahException : Exception
    {
        public NoahException(string message) : base(message)
        {
        }
    }
}
