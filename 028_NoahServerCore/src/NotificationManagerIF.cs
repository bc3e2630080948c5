/*
 * Exposes the server's NotificationManager to remoting clients: Notify hands each event to
 * NotifyAllClients.
 */
namespace NoahServerCore
{
    using System.Runtime.CompilerServices;
    
    using NoahServerLib;
    using NoahSystemCS_SharedLib;

    public class NotificationManagerIF : ManagerIF, INotificationManager
    {
        readonly INoahClient nc;
        readonly NotificationManager nm;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NotificationManagerIF(INoahClient nc, NotificationManager nm)
        {
            this.nc = nc;
            this.nm = nm;
        }

        /// <summary>
        /// A null lease never expires, so this wrapper stays reachable until
        /// ServerManagerIF.Dispose disconnects it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object InitializeLifetimeService()
        { return (null); }

        /// <summary>
        /// A client's event goes to every connected client.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Notify(NotifyEventArgs args)
        { nm.NotifyAllClients(args); }
    }
}
