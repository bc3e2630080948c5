/*
 * Remembers, per patient id, the Guid of a deleted patient, storing each entry in the shared
 * MemoryCache under a key such as "DeletedPatient:42".
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using Noah.Cloud.Common.Public.Model;

#endregion

namespace NoahDatabaseCoreCloud.Helpers.Caches
{
	internal class DeletedPatients
	{
		private readonly MemoryCache cache;
		/// <summary>
		/// Starts at 0, and a zero sliding expiration equals ObjectCache.NoSlidingExpiration, so
		/// entries do not expire by time until this is set.
		/// </summary>
		private int cacheSeconds;

		public DeletedPatients ( MemoryCache cache ) { this.cache = cache; }

		internal void Clear( )
		{
			// Copying the entries into a list first lets the removals run without changing the
			// sequence being enumerated.
			List<KeyValuePair<string, object>> items = cache.Select( a => a ).ToList( );
			items.Where( t => t.Key.StartsWith ( $"{nameof ( DeletedPatient )}" ) ).ToList( ).ForEach ( RemoveItem );
		}

		internal void InsertOrUpdate ( int patientId, Guid patientGuid )
		{
			// Set on an existing key replaces both value and policy, so repeating a patient id
			// updates its entry.
			string cacheKey = $"{nameof ( DeletedPatient )}:{patientId}";

			CacheItemPolicy policy = new CacheItemPolicy ( )
			{
				Priority = CacheItemPriority.Default,
				SlidingExpiration = TimeSpan.FromSeconds ( CacheSeconds )
			};

			CacheItem backupItem = new CacheItem ( cacheKey, patientGuid );
			cache.Set ( backupItem, policy );
		}

		/// <summary>
		/// Returns the stored Guid boxed as object, or null when no entry exists or it has expired.
		/// </summary>
		internal object Get ( int patientId ) { return cache.Get ( $"{nameof ( DeletedPatient )}:{patientId}" ); }

		internal int CacheSeconds { get { return cacheSeconds; } set { cacheSeconds = value; } }

		#region

		private void RemoveItem ( KeyValuePair<string, object> a ) { cache.Remove ( a.Key ); }

		#endregion
	}
}
