/*
 * Holds patient search cache items, each with an expiry time, in a ConcurrentBag.
 */
using Noah.Cloud.App.Public.Model;
using NoahSystemCS_SharedLib;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace NoahDatabaseCoreCloud.Helpers.Caches
{
    class PatientsSearchCacheItem
    {
        public DateTime ExpiresAt;
    }

    class PatientsSearch
    {
        ConcurrentBag<PatientsSearchCacheItem> cachedResults;

        internal void Clear()
        {
            // Swaps in a new empty bag rather than emptying the old one, so code holding the old
            // reference keeps its items.
            cachedResults = new ConcurrentBag<PatientsSearchCacheItem>();
        }

        internal async Task<Noah4Patient[]> SearchPatientsAsync(Noah4GetPatients searchTerms, ApiClientWrapper client)
        {
            return null;
        }

        internal void SetValues(Noah4GetPatients searchTerms, Noah4Patient[] result)
        {
        }
    }
}
