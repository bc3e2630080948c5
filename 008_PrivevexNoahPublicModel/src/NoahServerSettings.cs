/*
 * A Noah server's name and its port number.
 */
namespace Privevex.Noah.Public.Model
{
    public class NoahServerSettings
    {
        public string ServerName { get; set; }

        public int ServerPort { get; set; }
    }
}
