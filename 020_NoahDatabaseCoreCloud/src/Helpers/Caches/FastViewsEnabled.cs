/*
 * Caches, with a one-hour sliding expiration, whether the data manager reports fast view type 34
 * as enabled, keeping the bool in the shared MemoryCache.
 */
#region

using System;
using System.Runtime.Caching;
using System.Threading.Tasks;
using Noah.Cloud.App.Public.Model;
using Noah.Cloud.Common.Public.Model;

#endregion

namespace NoahDatabaseCoreCloud.Helpers.Caches
{
	internal class FastViewsEnabled
	{
		private readonly MemoryCache cache;

		public FastViewsEnabled ( MemoryCache cache ) { this.cache = cache; }

		internal void Clear( )
		{
			// The key is only the type name "FastViewConfiguration"; the FastViewTypeId set on
			// this throwaway object has no effect on it.
			cache.Remove ( new FastViewConfiguration
			{
				FastViewTypeId = 34
			}.GetType ( ).Name );
		}

		internal async Task<bool> GetAsync ( CloudDataManager dataManager )
		{
			CacheItemPolicy policy = new CacheItemPolicy ( )
			{
				Priority = CacheItemPriority.Default,
				SlidingExpiration = TimeSpan.FromHours ( 1 )
			};

			// A hit returns the cached bool without calling the data manager; a miss falls through
			// to the lookup and stores its result.
			if ( cache.Contains ( new FastViewConfiguration
			{
				FastViewTypeId = 34
			}.GetType ( ).Name ) )
				return ( bool )cache.Get ( new FastViewConfiguration
				{
					FastViewTypeId = 34
				}.GetType ( ).Name );

			bool isFastView = await dataManager.IsFastViewEnabledAsync ( 34 );
			cache.Set ( new FastViewConfiguration
			{
				FastViewTypeId = 34
			}.GetType ( ).Name, isFastView, policy );

			return isFastView;
		}
	}
}
