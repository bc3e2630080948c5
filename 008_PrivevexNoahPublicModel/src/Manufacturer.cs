/*
 * A manufacturer's numeric code and its name.
 */
namespace Privevex.Noah.Public.Model
{
    public class Manufacturer
    {
        public int Code { get; set; }

        public string Name { get; set; }
    }
}
