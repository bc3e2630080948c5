using Noah.Cloud.App.Public.Model;
using System;
using System.Collections.Concurrent;

namespace NoahDatabaseCoreCloud.Helpers.Caches
{
    /// <summary>
    /// Pairs a cached user account with the time it expires.
    /// </summary>
    class UserCacheItem
    {
        public UserAccount SrcUser;
        public DateTime ExpiresAt;
    }
}
