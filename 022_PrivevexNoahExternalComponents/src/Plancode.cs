namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// A country entry of the country lists: its code and its description, which starts with the
    /// code for two-letter countries (e.g. "DK Denmark").
    /// </summary>
    public class Plancode
    {
        public string CountryCode { get; set; }
        public string Description { get; set; }
    }
}
