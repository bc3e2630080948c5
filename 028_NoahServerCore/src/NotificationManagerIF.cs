namespace NoahServerCore
{
    using System.Runtime.CompilerServices;
    
    using NoahServerLib;
    using NoahSystemCS_SharedLib;

    /// <summary>
    /// Facade that forwards notifications between a client and the server's notification manager.
    /// </summary>
    public class NotificationManagerIF : ManagerIF, INotificationManager
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NotificationManagerIF(INoahClient nc, NotificationManager nm)
        { }

        /// <summary>
        /// Returning null gives this facade an unlimited remoting lifetime.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object InitializeLifetimeService()
        { return (null); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Notify(NotifyEventArgs args)
        { }
    }
}
