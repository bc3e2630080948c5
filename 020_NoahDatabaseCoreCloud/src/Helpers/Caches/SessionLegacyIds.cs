/*
 * Keeps a two-way map between session Guids and integer legacy ids; SetValues writes both
 * directions and RemoveValuesByLegacyId drops a pair from both.
 */
using System;
using System.Collections.Concurrent;

namespace NoahDatabaseCoreCloud.Helpers.Caches
{
    class SessionLegacyIds
    {
        private readonly ConcurrentDictionary<int, Guid> guids = new ConcurrentDictionary<int, Guid>();
        private readonly ConcurrentDictionary<Guid, int> ids = new ConcurrentDictionary<Guid, int>();

        internal void Clear()
        {
            guids.Clear();
            ids.Clear();
        }

        internal void SetValues(Guid guid, int legacyId)
        {
            ids.AddOrUpdate(guid, legacyId, (k, old) => legacyId);
            guids.AddOrUpdate(legacyId, guid, (k, old) => guid);
        }

        public void RemoveValuesByLegacyId(int legacyId)
        {
            // A legacy id that is not in the map leaves both dictionaries unchanged.
            if (guids.TryRemove(legacyId, out Guid guid))
            {
                ids.TryRemove(guid, out _);
            }
        }
    }
}
