namespace Privevex.Noah.NoahServerRESTApi.Infrastructure.DataRequirements
{
    /// <summary>
    /// A data parameter a mobile app requires.
    /// </summary>
    public class AppDataRequirements
    {
        public string Name { get; set; }

        public bool Required { get; set; }
    }
}
