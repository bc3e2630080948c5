/*
 * Builds and owns the server's managers and hands them to remoting clients through IServerManager.
 * The global objects, server data and notification managers are wrapped in their IF classes, while
 * the connection, lock, license and data managers are handed out directly. The constructor creates
 * them in dependency order and records any startup failure in a CResult instead of throwing. It
 * connects the cloud data manager when the settings name one, and the server-side manager is built
 * on first request. Dispose runs the closing handlers, disconnects the objects from remoting, then
 * disposes the managers; lock(this) guards the handler list and the lazy creation.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.CompilerServices;

using NoahServerLib;
using CoreUtil;
using NoahSystemCS_SharedLib;
using log4net;

namespace NoahServerCore
{
    // This class maintaines the glue between server managers serving client and server managers
    // serving other server managers
    public class ServerManagerIF : ManagerIF, IServerManager
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ServerManagerIF));

        /// <summary>
        /// Field initializers run before the constructor body, so the managers initialized here
        /// already exist when the constructor passes them on.
        /// </summary>
        private readonly ConnectionManager connectionManager = new ConnectionManager();
        private readonly LockPatientManager lockPatientManager = new LockPatientManager();
        private readonly NotificationManager notificationManager;
        private readonly GlobalObjectsManager globalObjectsManager;
        private readonly ServerDataManager serverDataManager = new ServerDataManager();
        private readonly LicenseManager licenseManager = new LicenseManager();
        private readonly GlobalObjectsManagerIF globalObjectsManagerIF;
        private readonly ServerDataManagerIF serverDataManagerIF;
        private readonly NotificationManagerIF notificationManagerIF;
        /// <summary>
        /// Collects every startup failure; GetStartupResult hands out a copy.
        /// </summary>
        private readonly CResult startupResult = new CResult();
        private readonly NoahDatabaseCoreCloud.NoahDatabaseCoreCloud noahDataManager;
        private NoahServerSideManager noahServerSideManager;
        /// <summary>
        /// Backing delegate for ServerIsClosing; it is added to, removed from and read only under
        /// lock(this).
        /// </summary>
        private ServerIsClosingHandler serverIsClosing;

        /// <summary>
        /// Creates the server's managers; what fails to start is kept for GetStartupResult.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ServerManagerIF()
        {
            // The notification manager needs the connection manager, and the global objects
            // manager needs the notification manager, so these two lines must keep this order.
            notificationManager = new NotificationManager(connectionManager);
            globalObjectsManager = new GlobalObjectsManager(notificationManager);
            // A storage that cannot be read is recorded rather than thrown, so the server still
            // comes up and GetStartupResult reports the failure.
            try
            {
                globalObjectsManager.Initialize();
            }
            catch (Exception ex)
            {
                log.Error("ServerManagerIF(): the global objects storage could not be read", ex);
                startupResult.Succeeded = false;
                // Assigned directly, not through StartupFailed, because this is the first failure
                // that can occur; failures from CreateNoahDataManager are appended after it.
                startupResult.Message = "Global objects storage: " + ex.Message;
            }
            noahDataManager = CreateNoahDataManager();
            // Receives the data manager even when it is null, that is, when no cloud database is
            // configured or its creation failed.
            HIPAALogManager = new HIPAALogManager(noahDataManager);
            // The wrappers get no client, and each one is shared by every caller of the matching
            // getter.
            globalObjectsManagerIF = new GlobalObjectsManagerIF(null, globalObjectsManager);
            serverDataManagerIF = new ServerDataManagerIF(null, serverDataManager);
            notificationManagerIF = new NotificationManagerIF(null, notificationManager);
        }

        /// <summary>
        /// The cloud database the server's settings name: the API at ResourceServerBaseAddress and
        /// the identity server at AuthorizeServerBaseAddress ("scheme://host:port"), signed in with
        /// the secret LocalAuthorizeServerKey. Without both addresses the server has no data manager;
        /// a failed sign-in is kept for GetStartupResult.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private NoahDatabaseCoreCloud.NoahDatabaseCoreCloud CreateNoahDataManager()
        {
            ServerSettings settings = ServerSettings.Instance;
            if (string.IsNullOrEmpty(settings.ResourceServerBaseAddres) || string.IsNullOrEmpty(settings.AuthorizeServerBaseAddress))
            {
                log.Info("ServerManagerIF(): no cloud database in the settings, no data manager");
                return null;
            }
            NoahDatabaseCoreCloud.NoahDatabaseCoreCloud dataManager;
            try
            {
                // A relative or malformed address makes the Uri constructor throw, and the catch
                // below records that as a startup failure.
                Uri api = new Uri(settings.ResourceServerBaseAddres);
                Uri idp = new Uri(settings.AuthorizeServerBaseAddress);
                dataManager = new NoahDatabaseCoreCloud.NoahDatabaseCoreCloud(api.GetLeftPart(UriPartial.Scheme) + api.Host, api.Port, settings.LocalAuthorizeServerKey ?? "", idp.GetLeftPart(UriPartial.Scheme) + idp.Host, idp.Port);
            }
            catch (Exception ex)
            {
                log.Error("ServerManagerIF(): the data manager could not be created", ex);
                StartupFailed("Data manager: " + ex.Message);
                return null;
            }
            try
            {
                // Blocks until sign-in completes. GetAwaiter().GetResult() rethrows the original
                // exception rather than an AggregateException, so that exception's message goes
                // into the startup result.
                dataManager.ConnectAsync().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                log.Error("ServerManagerIF(): the data manager could not sign in", ex);
                StartupFailed("Data manager: " + ex.Message);
            }
            // Returned even after a failed sign-in, so NoahDataManager can be non-null while the
            // startup result reports failure.
            return dataManager;
        }

        public event ServerIsClosingHandler ServerIsClosing
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            { lock (this) serverIsClosing += value; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            { lock (this) serverIsClosing -= value; }
        }

        public INoahDataManager NoahDataManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (noahDataManager); }
        }

        /// <summary>
        /// The server's HIPAA log (the REST routes' only; not on IServerManager).
        /// </summary>
        public HIPAALogManager HIPAALogManager { get; private set; }

        public IGlobalObjectsManager GlobalObjectsManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (globalObjectsManagerIF); }
        }

        public ILockPatientManager LockPatientManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (lockPatientManager); }
        }

        public IServerDataManager ServerDataManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (serverDataManagerIF); }
        }

        public IConnectionManager ConnectionManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (connectionManager); }
        }

        public INotificationManager NotificationManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (notificationManagerIF); }
        }

        public INoahLicenseManager LicenseManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (licenseManager); }
        }

        public INoahServerSideManager NoahServerSideManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { lock (this) return (noahServerSideManager ?? (noahServerSideManager = new NoahServerSideManager(noahDataManager, connectionManager, notificationManager))); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object InitializeLifetimeService()
        { return (null); }

        /// <summary>
        /// A failure to disconnect is only logged at Debug level, so one object cannot stop the
        /// others from being disconnected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DisconnectObject(MarshalByRefObject obj)
        {
            try
            {
                RemotingServices.Disconnect(obj);
            }
            catch (Exception ex)
            {
                log.Debug("ServerManagerIF.DisconnectObject(): " + ex.Message);
            }
        }

        /// <summary>
        /// Tells the clients that the server is closing, then takes the managers off remoting and
        /// disposes them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // The delegate is copied under the lock and invoked outside it, so handlers run
            // without holding the monitor, and later subscription changes do not affect this run.
            ServerIsClosingHandler handlers;
            lock (this)
                handlers = serverIsClosing;
            if (handlers != null)
            {
                // Each handler is called separately, so one that throws is logged and the rest
                // still run.
                foreach (ServerIsClosingHandler handler in handlers.GetInvocationList())
                {
                    try
                    {
                        handler();
                    }
                    catch (Exception ex)
                    {
                        log.Debug("ServerManagerIF.Dispose(): ServerIsClosing: " + ex.Message);
                    }
                }
            }

            // Clients are told before anything is disconnected, and this object is disconnected
            // last. A null data manager is skipped.
            foreach (MarshalByRefObject obj in new MarshalByRefObject[] { globalObjectsManagerIF, serverDataManagerIF, notificationManagerIF, connectionManager, lockPatientManager, licenseManager, noahDataManager, this })
                if (obj != null)
                    DisconnectObject(obj);
            // Null-checked because there is no data manager when no cloud database is configured
            // or its creation failed.
            noahDataManager?.Dispose();
            globalObjectsManagerIF.Dispose();
            globalObjectsManager.Dispose();
            serverDataManager.Dispose();
        }

        /// <summary>
        /// Records a failure of the server's start after the managers were created.
        /// </summary>
        internal void StartupFailed(string message)
        {
            startupResult.Succeeded = false;
            // Messages are joined with "; ": after "Global objects storage: A", a call with "Data
            // manager: B" leaves "Global objects storage: A; Data manager: B". When Message is
            // empty, the new text replaces it.
            startupResult.Message = startupResult.Message.Length == 0 ? message : startupResult.Message + "; " + message;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetStartupResult(out CResult result)
        {
            // Returns a fresh CResult, so the caller cannot change the stored startup state.
            result = new CResult { Succeeded = startupResult.Succeeded, Message = startupResult.Message };
        }
    }
}
