/*
 * Keeps an in-memory map from user Guid to the last UserAccount seen, filled from the cloud API's
 * paged user list. Lookups by legacy id, Guid, initials or a set of Guids check the map first. On
 * a miss they download every user again, which also refreshes each cached entry through SetValues.
 * GetSrcUsersAsync never reads the map and always downloads. Every access to the map goes through
 * a shared lock object, and SetExpired and RemoveValuesByGuid change single entries by Guid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using log4net;

using Noah.Cloud.App.ApiClient;
using Noah.Cloud.App.Public.Model;

using NoahDataInterfaces;

namespace NoahDatabaseCoreCloud.Helpers.Caches
{
    internal class Users
    {
        // member variables
        private readonly Dictionary<Guid, UserCacheItem> srcCacheUsers = new Dictionary<Guid, UserCacheItem>();
        private object srcCacheUsersLock = new object();

        /// <summary>
        /// Empties the map first and then replaces the lock object, so callers that lock afterwards
        /// use the new instance.
        /// </summary>
        internal void Clear()
        {
            srcCacheUsers.Clear();
            srcCacheUsersLock = new object();
        }

        /// <summary>
        /// Returns null when neither the cache nor two successive full downloads hold a user with
        /// this legacy id; if several users share the id, the first in enumeration order wins.
        /// </summary>
        internal async Task<UserAccount> GetSrcUserByLegacyIdAsync(int legacyId, AutoMapper.IMapper mapper, ApiClientWrapper client)
        {
            // Cache reads take the lock that SetValues writes under. All lookups ignore Created
            // and Expired, so an expired entry is still returned.
            UserAccount srcUser;
            lock (srcCacheUsersLock)
            {
                srcUser = srcCacheUsers.Where(_ => _.Value.UserAccount.LegacyId == legacyId)
                                       .Select(_ => _.Value.UserAccount)
                                       .FirstOrDefault();
            }

            if (srcUser == null)
            {
                // A miss costs a full paged download of all users, which also writes every
                // downloaded user into the cache.
                srcUser = (await GetSrcUsersAsync(mapper, client)).Where(_ => _.LegacyId == legacyId)
                                                                  .Select(_ => _)
                                                                  .FirstOrDefault();
            }

            // just to make sure ...
            if (srcUser == null)
            {
                // Runs only if the first download also found no match, and repeats the whole
                // download.
                srcUser = (await GetSrcUsersAsync(mapper, client)).Where(_ => _.LegacyId == legacyId)
                                                                  .Select(_ => _)
                                                                  .FirstOrDefault();
            }

            return srcUser;
        }

        /// <summary>
        /// Returns null if the Guid is neither cached nor among the downloaded users.
        /// </summary>
        internal async Task<UserAccount> GetSrcUserByGuidAsync(Guid guid, AutoMapper.IMapper mapper, ApiClientWrapper client)
        {
            UserAccount srcUser;
            lock (srcCacheUsersLock)
            {
                srcUser = srcCacheUsers.Where(_ => _.Key == guid)
                                       .Select(_ => _.Value.UserAccount)
                                       .FirstOrDefault();
            }

            if (srcUser == null)
            {
                srcUser = (await GetSrcUsersAsync(mapper, client)).Where(_ => _.Guid == guid)
                                                                  .Select(_ => _)
                                                                  .FirstOrDefault();
            }

            return srcUser;
        }

        internal async Task<UserAccount[]> GetSrcUsersByGuidsAsync(Guid[] guids, AutoMapper.IMapper mapper, ApiClientWrapper client)
        {
            // Duplicate Guids collapse here, so each user appears at most once in the result; an
            // empty array yields an empty result, still after one download.
            IEnumerable<Guid> distinctGuids = guids.Distinct();
            List<UserAccount> srcUsers;
            lock (srcCacheUsersLock)
            {
                srcUsers = srcCacheUsers.Where(_ => distinctGuids.Contains(_.Key))
                                        .Select(_ => _.Value.UserAccount)
                                        .ToList();
            }

            // The full user list is downloaded even when every requested Guid was already cached.
            IEnumerable<UserAccount> srcUserAccounts = await GetSrcUsersAsync(mapper, client);
            srcUserAccounts = srcUserAccounts.Where(_ => distinctGuids.Contains(_.Guid))
                                             .Select(_ => _).ToArray();
            // Cached accounts were added first, so for a Guid found in both places the cached
            // object is returned, though the cache entry itself was already replaced during the
            // download. Example: guids {A, B} with only A cached gives [cached A, downloaded B].
            foreach (UserAccount userAccount in srcUserAccounts)
            {
                if (!srcUsers.Any(_ => _.Guid == userAccount.Guid))
                {
                    srcUsers.Add(userAccount);
                }
            }

            return srcUsers.ToArray();
        }

        /// <summary>
        /// Initials are compared with ordinal, case-sensitive string equality; with duplicate
        /// initials the first match is returned.
        /// </summary>
        internal async Task<UserAccount> GetSrcUserByInitialsAsync(string initials, AutoMapper.IMapper mapper, ApiClientWrapper client)
        {
            UserAccount srcUser;
            lock (srcCacheUsersLock)
            {
                srcUser = srcCacheUsers.Where(_ => _.Value.UserAccount.Initials == initials)
                                       .Select(_ => _.Value.UserAccount)
                                       .FirstOrDefault();
            }

            if (srcUser == null)
            {
                srcUser = (await GetSrcUsersAsync(mapper, client)).Where(_ => _.Initials == initials)
                                                                    .Select(_ => _)
                                                                    .FirstOrDefault();
            }

            return srcUser;
        }

        /// <summary>
        /// Never reads the cache; every downloaded user is written into it, replacing entries with
        /// the same Guid, while users missing from the download stay cached.
        /// </summary>
        internal async Task<UserAccount[]> GetSrcUsersAsync(AutoMapper.IMapper mapper, ApiClientWrapper client)
        {
            List<UserAccount> srcUsers = new List<UserAccount>();
            // be sure to fetch fresh users in case they changed
            srcUsers = (await GetFreshSrcUsersAsync(mapper, client)).ToList();

            foreach (UserAccount ua in srcUsers)
            {
                SetValues(ua);
            }

            return srcUsers.ToArray();
        }

        private async Task<UserAccount[]> GetFreshSrcUsersAsync(AutoMapper.IMapper mapper, ApiClientWrapper client)
        {
            UserAccount[] srcUsers = await GetSrcUsersAsync(client);
            return srcUsers;
        }

        /// <summary>
        /// Pages are numbered from 1 and hold 100 items, and the loop stops at the first page with
        /// fewer than 100. Example: 250 users take pages 1, 2 and 3 (100, 100, 50), so three calls;
        /// exactly 200 users need a third call that returns 0 items to end the loop.
        /// </summary>
        private async Task<UserAccount[]> GetSrcUsersAsync(ApiClientWrapper client)
        {
            List<UserAccount> usersSrcAll = new List<UserAccount>();
            const int size = 100;
            PagedCollectionOfUserAccount pagedUsers;
            int i = 0;
            do
            {
                pagedUsers = await client.ApiClient.GetUsersAsync(i + 1, size);
                foreach (UserAccount ua in pagedUsers.Items)
                {
                    usersSrcAll.Add(ua);
                }

                i++;
            }
            while (pagedUsers.Items.Count() == size);

            return usersSrcAll.ToArray();
        }

        /// <summary>
        /// A new UserCacheItem always replaces any existing one, so Created is reset to the current
        /// UTC time and an Expired flag set earlier is not copied over.
        /// </summary>
        internal void SetValues(UserAccount srcUser)
        {
            lock (srcCacheUsersLock)
            {
                UserCacheItem srcUserCacheItem = new UserCacheItem { UserAccount = srcUser, Created = DateTime.UtcNow };
                if (!srcCacheUsers.ContainsKey(srcUser.Guid))
                {
                    srcCacheUsers.Add(srcUser.Guid, srcUserCacheItem);
                }
                else
                {
                    srcCacheUsers[srcUser.Guid] = srcUserCacheItem;
                }
            }
        }

        /// <summary>
        /// Only flags an entry already in the cache; an unknown Guid is ignored.
        /// </summary>
        internal void SetExpired(Guid guid)
        {
            lock (srcCacheUsersLock)
            {
                if (srcCacheUsers.ContainsKey(guid))
                {
                    srcCacheUsers[guid].Expired = true;
                }
            }
        }

        /// <summary>
        /// Removing a Guid that is not cached does nothing.
        /// </summary>
        internal void RemoveValuesByGuid(Guid guid)
        {
            lock (srcCacheUsersLock)
            {
                if (srcCacheUsers.ContainsKey(guid))
                {
                    srcCacheUsers.Remove(guid);
                }
            }
        }
    }
}
