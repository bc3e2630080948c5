using System;
using System.Collections.Generic;

namespace Privevex.Noah.NoahServerRESTApi.Infrastructure
{
    /// <summary>
    /// Channel to the file service; disposed once the caller has read what it needs.
    /// </summary>
    public class FileServiceChannel : IDisposable
    {
        public List<int> GetActionIDs(Guid groupGuid)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
        }
    }
}
