using NoahServerLib;

namespace NoahServerCore
{
    /// <summary>
    /// The server's lock: set with its reason, and cleared, by an administrator's client.
    /// </summary>
    public class LockPatientManager : ManagerIF, ILockPatientManager
    {
        readonly object lockObject = new object();
        bool serverLocked;
        string serverLockReason;

        /// <summary>
        /// Lives as long as the server; remoting never expires it.
        /// </summary>
        public override object InitializeLifetimeService()
        { return (null); }

        public bool IsServerLocked
        {
            get { lock (lockObject) return serverLocked; }
        }

        /// <summary>
        /// The reason given when the server was locked; null while it is not.
        /// </summary>
        public string ServerLockReason
        {
            get { lock (lockObject) return serverLocked ? serverLockReason : null; }
        }

        public void LockServer(bool locked, string lockReason)
        {
            lock (lockObject)
            {
                serverLocked = locked;
                serverLockReason = lockReason;
            }
            NoahLogger.log.InfoFormat("LockPatientManager.LockServer({0}, {1})", locked, lockReason);
        }
    }
}
