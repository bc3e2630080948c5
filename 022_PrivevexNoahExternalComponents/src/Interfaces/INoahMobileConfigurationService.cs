using Privevex.Noah.ExternalComponents.Model;

namespace Privevex.Noah.ExternalComponents.Interfaces
{
    /// <summary>
    /// Gives the configuration views the mobile configuration they edit; the view models write
    /// their values back into it on Commit.
    /// </summary>
    public interface INoahMobileConfigurationService
    {
        NoahMobileConfiguration Configuration { get; }
    }
}
