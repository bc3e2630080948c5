namespace NoahServerLib
{
    /// <summary>
    /// Raised when the server is about to close; clients drop their proxies.
    /// </summary>
    public delegate void ServerIsClosingHandler();

    /// <summary>
    /// The server's root object, published over .NET Remoting: it hands out the managers.
    /// </summary>
    public interface IServerManager
    {
        event ServerIsClosingHandler ServerIsClosing;

        INoahDataManager NoahDataManager { get; }

        IGlobalObjectsManager GlobalObjectsManager { get; }

        ILockPatientManager LockPatientManager { get; }

        IServerDataManager ServerDataManager { get; }

        IConnectionManager ConnectionManager { get; }

        INotificationManager NotificationManager { get; }

        INoahLicenseManager LicenseManager { get; }

        INoahServerSideManager NoahServerSideManager { get; }

        void GetStartupResult( out CResult result );
    }
}
