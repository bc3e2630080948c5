using System;
using System.Runtime.Remoting;
using System.Runtime.CompilerServices;

using NoahServerLib;
using NoahSystemCS_SharedLib;
using log4net;

namespace NoahServerCore
{
    // This class maintaines the glue between server managers serving client and server managers
    // serving other server managers
    public class ServerManagerIF : ManagerIF, IServerManager
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ServerManagerIF()
        { }

        /// <summary>
        /// The custom add and remove accessors control how handlers for the closing event are kept.
        /// </summary>
        public event ServerIsClosingHandler ServerIsClosing
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            { }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            { }
        }

        /// <summary>
        /// Each property exposes a manager through its interface, so remote clients depend on the
        /// interface rather than the concrete type.
        /// </summary>
        public INoahDataManager NoahDataManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (null); }
        }

        public IGlobalObjectsManager GlobalObjectsManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (null); }
        }

        public ILockPatientManager LockPatientManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (null); }
        }

        public IServerDataManager ServerDataManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (null); }
        }

        public IConnectionManager ConnectionManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (null); }
        }

        public INotificationManager NotificationManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (null); }
        }

        public INoahLicenseManager LicenseManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (null); }
        }

        public INoahServerSideManager NoahServerSideManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (null); }
        }

        /// <summary>
        /// Returning null disables lease expiry for this central object. Without it, remoting could
        /// collect the object while clients still hold proxies to it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object InitializeLifetimeService()
        { return (null); }

        /// <summary>
        /// Static, and it accepts any MarshalByRefObject, so the same helper can serve every
        /// manager facade.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DisconnectObject(MarshalByRefObject obj)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        { }

        /// <summary>
        /// The out parameter is always assigned a fresh CResult, so callers never receive an
        /// unassigned or shared result instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetStartupResult(out CResult result)
        {
            result = new CResult();
        }
    }
}
