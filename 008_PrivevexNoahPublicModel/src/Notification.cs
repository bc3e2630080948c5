/*
 * A notification's message and the category it belongs to.
 */
namespace Privevex.Noah.Public.Model
{
    public class Notification
    {
        public string Category { get; set; }

        public string Message { get; set; }
    }
}
