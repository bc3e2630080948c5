/*
 * Answers a CheckNameRequest with whether the name is free.
 */
namespace Privevex.Noah.Public.Model
{
    public class CheckNameResponse
    {
        public bool NameAvailable { get; set; }
    }
}
