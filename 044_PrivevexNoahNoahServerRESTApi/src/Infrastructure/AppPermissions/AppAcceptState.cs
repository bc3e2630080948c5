using NoahDataObjects;

namespace Privevex.Noah.NoahServerRESTApi.Infrastructure.AppPermissions
{
    /// <summary>
    /// The accept state of one app.
    /// </summary>
    public class AppAcceptState
    {
        public int ModuleId { get; set; }

        public AcceptState AcceptState { get; set; }
    }
}
