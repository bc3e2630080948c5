/*
 * Maps patient legacy ids to Guids and back, loads a missing Guid from the API by legacy id and
 * caches the answer in both dictionaries.
 */
using Noah.Cloud.App.Public.Model;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace NoahDatabaseCoreCloud.Helpers.Caches
{
    class PatientLegacyIds
    {
        private readonly ConcurrentDictionary<int, Guid> guids = new ConcurrentDictionary<int, Guid>();
        private readonly ConcurrentDictionary<Guid, int> ids = new ConcurrentDictionary<Guid, int>();

        internal void Clear()
        {
            guids.Clear();
            ids.Clear();
        }

        internal async Task<Guid> GetGuidByLegacyIdAsync(int legacyId, ApiClientWrapper client)
        {
            if (guids.TryGetValue(legacyId, out Guid guid)) { return guid; }

            Patient patient = await client?.PatientsGetByLegacyIdAsync(legacyId);
            // A patient that is not found is cached as EmptyGuid, so the lookup for that legacy id
            // is not repeated until the entry is removed or the cache is cleared.
            guid = patient is null ? ExportHelper.EmptyGuid : patient.Guid;

            SetValues(guid, legacyId);
            return guid;
        }

        internal void SetValues(Guid guid, int legacyId)
        {
            ids.AddOrUpdate(guid, legacyId, (k, old) => legacyId);
            guids.AddOrUpdate(legacyId, guid, (k, old) => guid);
        }

        public void RemoveValuesByLegacyId(int legacyId)
        {
            // Removes the reverse entry only for the Guid just removed, so both dictionaries drop
            // the pair together.
            if (guids.TryRemove(legacyId, out Guid guid))
            {
                ids.TryRemove(guid, out _);
            }
            
        }
    }
}
