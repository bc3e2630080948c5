/*
 * Data for a quick view of the action with ActionId.
 */
namespace Privevex.Noah.Public.Model
{
    public class FastView
    {
        public int ActionId { get; set; }

        public string Data { get; set; }
    }
}
