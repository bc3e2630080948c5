/*
 * Owns one MemoryCache named "NoahDalCache" and builds every helper cache once in the constructor.
 * FastViewsEnabled, DeletedPatients and EventOriginCache receive that shared MemoryCache and keep
 * their entries side by side in it, kept apart by distinct key names. Callers reach the helpers
 * through the read-only properties, reset them all together with Clear, and release the shared
 * MemoryCache with Dispose.
 */
#region

using System;
using System.Runtime.Caching;

#endregion

namespace NoahDatabaseCoreCloud.Helpers.Caches
{
	internal class CacheManager : IDisposable
	{
		/// <summary>
		/// Not readonly because Clear can replace it with a new instance of the same name.
		/// </summary>
		private MemoryCache cache;

		private readonly FastViewsEnabled _fastViewsEnabled;
		private readonly ManufacturerCodes _manufacturerCodes;
		private readonly PatientLegacyIds _patientLegacyIds;
		private readonly SessionLegacyIds _sessionLegacyIds;
		private readonly ActionLegacyIds _actionLegacyIds;
		private readonly Users _users;
		private readonly PatientsSearch _patientsSearch;
		private readonly DeletedPatients _deletedPatients;
		private readonly EventOriginCache _eventOriginCache;
		private readonly CurrentPatientCache _currentPatientCache;
		private bool disposed;

		public CacheManager ( )
		{
			// The three helpers given this instance each keep the reference passed to their
			// constructor.
			cache = new MemoryCache ( "NoahDalCache" );

			_fastViewsEnabled = new FastViewsEnabled ( cache );
			_manufacturerCodes = new ManufacturerCodes ( );
			_patientLegacyIds = new PatientLegacyIds ( );
			_sessionLegacyIds = new SessionLegacyIds ( );
			_actionLegacyIds = new ActionLegacyIds ( );
			_users = new Users ( );
			_patientsSearch = new PatientsSearch ( );
			_deletedPatients = new DeletedPatients ( cache );
			_eventOriginCache = new EventOriginCache ( cache );
			_currentPatientCache = new CurrentPatientCache ( );
		}

		internal void Clear( )
		{
			// With no cache the method returns before clearing any helper.
			if ( cache == null ) return;

			if ( cache.Name != null )
				cache = new MemoryCache ( cache.Name );

			// Each helper then drops its own entries; the null-conditional calls skip any helper
			// field that is null.
			_fastViewsEnabled?.Clear ( );
			_manufacturerCodes?.Clear ( );
			_patientLegacyIds?.Clear ( );
			_sessionLegacyIds?.Clear ( );
			_actionLegacyIds?.Clear ( );
			_users?.Clear ( );
			_patientsSearch?.Clear ( );
			_deletedPatients?.Clear ( );
			_eventOriginCache?.Clear ( );
			_currentPatientCache?.Clear ( );
		}

		#region Properties

		internal FastViewsEnabled FastViewsEnabled => _fastViewsEnabled;
		internal ManufacturerCodes ManufacturerCodes => _manufacturerCodes;
		internal PatientLegacyIds PatientLegacyIds => _patientLegacyIds;
		internal SessionLegacyIds SessionLegacyIds => _sessionLegacyIds;
		internal ActionLegacyIds ActionLegacyIds => _actionLegacyIds;
		internal Users Users => _users;
		internal PatientsSearch PatientsSearch => _patientsSearch;
		internal DeletedPatients DeletedPatients => _deletedPatients;
		internal EventOriginCache EventOriginCache => _eventOriginCache;
		internal CurrentPatientCache CurrentPatientCache => _currentPatientCache;

		#endregion

		#region 

		public void Dispose ( ) => Dispose ( true );

		protected virtual void Dispose ( bool disposing )
		{
			// The flag makes a second Dispose call a no-op, so the shared cache is disposed at
			// most once.
			if ( !disposed )
			{
				if ( disposing )
				{
					// Only the managed dispose path releases the shared MemoryCache; no finalizer
					// is declared here.
					cache?.Dispose ( );
				}
			}
			disposed = true;
		}

		#endregion
	}
}
