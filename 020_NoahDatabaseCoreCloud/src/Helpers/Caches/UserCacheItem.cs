/*
 * Plain holder for a cached user account with its creation time, expiry time and expired flag.
 */
using Noah.Cloud.App.Public.Model;
using System;
using System.Collections.Concurrent;

namespace NoahDatabaseCoreCloud.Helpers.Caches
{
    class UserCacheItem
    {
        public UserAccount UserAccount;
        public DateTime ExpiresAt;
        public DateTime Created;
        public bool Expired;
    }
}
