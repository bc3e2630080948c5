/*
 * Records event origins per context and Guid. EventOriginsCacheKey supplies fixed context labels,
 * and EventOriginCache stores one entry for each context and Guid pair in the shared MemoryCache
 * with a sliding expiration of CacheSeconds. InsertOrUpdate writes an entry, and Get, called with
 * the same context and Guid, returns it while it is still cached and null otherwise. Clear removes
 * these entries by their common key prefix, leaving entries stored by the other helpers in place.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;

#endregion

namespace NoahDatabaseCoreCloud.Helpers.Caches
{
	/// <summary>
	/// The constructor is private, so every instance comes from one of the static properties below.
	/// </summary>
	public class EventOriginsCacheKey
	{
		private EventOriginsCacheKey ( string value ) { Value = value; }

		#region Properties

		public string Value { get; set; }

		/// <summary>
		/// Each property returns a new instance on every access, and the class does not override
		/// equality, so two keys match only through their Value text.
		/// </summary>
		public static EventOriginsCacheKey PatientCreated => new EventOriginsCacheKey ( "Patient Created" );

		public static EventOriginsCacheKey PatientCreatedSkip =>
			new EventOriginsCacheKey ( "CreatePatient-BinaryUpdateSkip" );

		public static EventOriginsCacheKey PatientUpdated => new EventOriginsCacheKey ( "Patient Updated" );

		public static EventOriginsCacheKey PatientUpdatedSkip =>
			new EventOriginsCacheKey ( "GetCompletePatient-BinaryUpdateSkip" );

		public static EventOriginsCacheKey PatientDeleted => new EventOriginsCacheKey ( "Patient Deleted" );

		public static EventOriginsCacheKey SessionCreated => new EventOriginsCacheKey ( "Session Created" );

		public static EventOriginsCacheKey SessionDeleted => new EventOriginsCacheKey ( "Session Deleted" );

		public static EventOriginsCacheKey ActionCreated => new EventOriginsCacheKey ( "Action Created" );

		public static EventOriginsCacheKey ActionUpdated => new EventOriginsCacheKey ( "Action Updated" );

		public static EventOriginsCacheKey ActionDeleted => new EventOriginsCacheKey ( "Action Deleted" );

		public static EventOriginsCacheKey FastViewDeleted => new EventOriginsCacheKey ( "FastView Deleted" );

		public static EventOriginsCacheKey UnboundActionCreated => new EventOriginsCacheKey ( "UnboundAction Created" );

		public static EventOriginsCacheKey UnboundActionUpdated => new EventOriginsCacheKey ( "UnboundAction Updated" );

		public static EventOriginsCacheKey UnboundActionDeleted => new EventOriginsCacheKey ( "UnboundAction Deleted" );

		public static EventOriginsCacheKey PatientSetupCreated => new EventOriginsCacheKey ( "PatientSetup Created" );

		public static EventOriginsCacheKey PatientSetupUpdated => new EventOriginsCacheKey ( "PatientSetup Updated" );

		public static EventOriginsCacheKey PatientSetupDeleted => new EventOriginsCacheKey ( "PatientSetup Deleted" );

		public static EventOriginsCacheKey ManufacturerSetupCreated =>
			new EventOriginsCacheKey ( "ManufacturerSetup Created" );

		public static EventOriginsCacheKey ManufacturerSetupUpdated =>
			new EventOriginsCacheKey ( "ManufacturerSetup Updated" );

		public static EventOriginsCacheKey ManufacturerSetupDeleted =>
			new EventOriginsCacheKey ( "ManufacturerSetup Deleted" );

		public static EventOriginsCacheKey PreferenceCreated => new EventOriginsCacheKey ( "Preference Created" );

		public static EventOriginsCacheKey PreferenceUpdated => new EventOriginsCacheKey ( "Preference Updated" );

		public static EventOriginsCacheKey PreferenceDeleted => new EventOriginsCacheKey ( "Preference Deleted" );

		public static EventOriginsCacheKey GlobalClientSettingCreated =>
			new EventOriginsCacheKey ( "GlobalClientSetting Created" );

		public static EventOriginsCacheKey GlobalClientSettingUpdated =>
			new EventOriginsCacheKey ( "GlobalClientSetting Updated" );

		public static EventOriginsCacheKey GlobalClientSettingDeleted =>
			new EventOriginsCacheKey ( "GlobalClientSetting Deleted" );

		public static EventOriginsCacheKey UserSetupCreated => new EventOriginsCacheKey ( "UserSetup Created" );

		public static EventOriginsCacheKey UserSetupUpdated => new EventOriginsCacheKey ( "UserSetup Updated" );

		public static EventOriginsCacheKey UserSetupDeleted => new EventOriginsCacheKey ( "UserSetup Deleted" );

		#endregion
	}

	internal class EventOriginCache
	{
		private readonly MemoryCache cache;
		/// <summary>
		/// As in DeletedPatients, this starts at 0, which leaves entries without a time limit until
		/// it is set.
		/// </summary>
		private int cacheSeconds;

		public EventOriginCache ( MemoryCache cache ) { this.cache = cache; }


		internal void Clear( )
		{
			List<KeyValuePair<string, object>> items = cache.Select( a => a ).ToList( );
			// Every key InsertOrUpdate builds starts with "EventOriginsCacheKey", so this prefix
			// match covers them all; the list snapshot lets removal proceed while iterating.
			items.Where( t => t.Key.StartsWith ( nameof ( EventOriginsCacheKey ) ) ).ToList( ).ForEach ( RemoveItem );
		}

		internal void InsertOrUpdate ( EventOriginsCacheKey context, Guid name )
		{
			// For example PatientCreated with Guid g gives "EventOriginsCacheKey:Patient
			// Created:g", with g in its default hyphenated form; Get rebuilds the same string, so
			// a lookup succeeds only with the identical context Value and Guid.
			string cacheKey = $"{nameof ( EventOriginsCacheKey )}:{context.Value}:{name}";

			CacheItemPolicy policy = new CacheItemPolicy ( )
			{
				Priority = CacheItemPriority.Default,
				SlidingExpiration = TimeSpan.FromSeconds ( CacheSeconds )
			};

			// The stored value is the Guid as text, the same text that ends the key.
			CacheItem backupItem = new CacheItem ( cacheKey, name.ToString ( ) );
			cache.Set ( backupItem, policy );
		}

		internal object Get ( EventOriginsCacheKey context, Guid name )
		{
			// Returns null when the pair was never inserted, was cleared, or went unread for
			// longer than CacheSeconds; reading an entry restarts its sliding expiration.
			return cache.Get ( $"{nameof ( EventOriginsCacheKey )}:{context.Value}:{name}" );
		}

		internal int CacheSeconds { get { return cacheSeconds; } set { cacheSeconds = value; } }


		#region

		private void RemoveItem ( KeyValuePair<string, object> a ) { cache.Remove ( a.Key ); }

		#endregion
	}
}
