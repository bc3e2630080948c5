/*
 * Holds a user's integer id, user name and full name.
 */
namespace Privevex.Noah.Public.Model
{
    public class User
    {
        public int Id { get; set; }

        public string UserName { get; set; }

        public string FullName { get; set; }
    }
}
