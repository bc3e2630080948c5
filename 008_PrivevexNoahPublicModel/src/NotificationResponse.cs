/*
 * Whether a notification was sent, together with a message.
 */
namespace Privevex.Noah.Public.Model
{
    public class NotificationResponse
    {
        public bool Sent { get; set; }

        public string Message { get; set; }
    }
}
