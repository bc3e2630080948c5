/*
 * An error's message, source, stack trace and type name, each as a string.
 */
namespace Privevex.Noah.Public.Model
{
    public class MobileApiErrorModel
    {
        public string Message { get; set; }

        public string Source { get; set; }

        public string StackTrace { get; set; }

        public string Type { get; set; }
    }
}
