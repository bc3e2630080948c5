using System;
using System.Collections.Generic;
using Privevex.Noah.NoahServerRESTApi.Options;

namespace Privevex.Noah.NoahServerRESTApi.Infrastructure
{
    /// <summary>
    /// Channel to the file service; disposed once the caller has read what it needs.
    /// </summary>
    public class FileServiceChannel : IDisposable
    {
        private readonly ServiceClient service = new ServiceClient(AppSettings.FileServiceAddress);

        /// <summary>
        /// The ids of the actions in a dashboard group; none for a group the service does not know.
        /// </summary>
        public List<int> GetActionIDs(Guid groupGuid)
        {
            return service.Get<List<int>>("groups/" + groupGuid + "/actions") ?? new List<int>();
        }

        public void Dispose()
        {
            service.Dispose();
        }
    }
}
