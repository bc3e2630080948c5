/*
 * Caches manufacturer code-to-Guid pairs in both directions, fills misses from the API client and
 * keeps the two dictionaries in step through SetValues.
 */
using Noah.Cloud.App.Public.Model;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace NoahDatabaseCoreCloud.Helpers.Caches
{
    class ManufacturerCodes
    {
        private readonly ConcurrentDictionary<int, Guid> guids = new ConcurrentDictionary<int, Guid>();
        private readonly ConcurrentDictionary<Guid, int> codes = new ConcurrentDictionary<Guid, int>();

        internal void Clear()
        {
            guids.Clear();
            codes.Clear();
        }

        internal async Task<Guid> GetGuidByCodeAsync(int code, ApiClientWrapper client)
        {
            if (guids.TryGetValue(code, out Guid guid)) { return guid; }

            // With no client or no manufacturer found, EmptyGuid is cached for the code, so later
            // calls for that code return it without asking the API again.
            Manufacturer manufacturer = client is null ? null : await client.ManufacturersGetByCodeAsync(code);
            guid = manufacturer is null ? ExportHelper.EmptyGuid : manufacturer.Guid;

            SetValues(guid, code);
            return guid;
        }

        internal async Task<int> GetCodeByGuidAsync(Guid guid, ApiClientWrapper client)
        {
            if (codes.TryGetValue(guid, out int code)) { return code; }

            Manufacturer manufacturer = client is null ? null : await client.ManufacturersGetByIdAsync(guid);
            // -1 marks an unknown Guid and is stored like a real code, so an unmatched Guid maps
            // to -1 on every later call.
            code = manufacturer is null ? -1 : manufacturer.Code;

            SetValues(guid, code);
            return code;
        }

        internal void SetValues(Guid guid, int code)
        {
            codes.AddOrUpdate(guid, code, (k, old) => code);
            guids.AddOrUpdate(code, guid, (k, old) => guid);
        }
    }
}
