using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace Privevex.Noah.ClientIF
{
    /// <summary>
    /// Helpers shared by the client programs.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// Why a network performance test was started; passed on the command line as a number
        /// (e.g. NoahNetworkTool --npr2).
        /// </summary>
        public enum NetPerfReason
        {
            None = 0,
            User = 1,
            ClientStart = 2,
            SlowNetwork = 3,
            ConnectionLost = 4
        }

        /// <summary>
        /// A mutex in the namespace of all sessions ("Global\"), which everyone may wait on, so a
        /// program in any session finds the one of another.
        /// </summary>
        public static Mutex MutexSessionIndepend(bool InitialOwned, string MutexName, ref bool CreatedNew)
        {
            MutexSecurity security = new MutexSecurity();
            security.AddAccessRule(new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                MutexRights.Synchronize | MutexRights.Modify, AccessControlType.Allow));
            return new Mutex(InitialOwned, "Global\\" + MutexName, out CreatedNew, security);
        }
    }
}
