using System.Runtime.CompilerServices;
using System.Threading;

namespace Privevex.Noah.ClientCore
{
    /// <summary>
    /// The engine's data lock; each hold gets a lock id, logged with the instance and caller
    /// names so a hold can be traced from enter to exit.
    /// </summary>
    public class Lock
    {
        public static readonly Lock dl = new Lock();

        private readonly ReaderWriterLockSlim m_Lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private int m_LastLockId = 0;

        /// <param name="timeout">Milliseconds to wait; -1 waits without end.</param>
        /// <returns>false, with lockId 0, when the lock was not had within the timeout.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool EnterWriteLock(int instanceId, string name, out int lockId, int timeout, object info)
        {
            lockId = 0;
            if (!m_Lock.TryEnterWriteLock(timeout))
            {
                log4net.l.log.ErrorFormat("Lock.EnterWriteLock({0}, {1}, {2}) timed out after {3} ms", instanceId, name, info, timeout);
                return false;
            }
            lockId = Interlocked.Increment(ref m_LastLockId);
            if (log4net.l.log.IsDebugEnabled) log4net.l.log.DebugFormat("Lock.EnterWriteLock({0}, {1}, {2}) lockId={3}", instanceId, name, info, lockId);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExitWriteLock(int instanceId, string name, int lockId)
        {
            if (log4net.l.log.IsDebugEnabled) log4net.l.log.DebugFormat("Lock.ExitWriteLock({0}, {1}) lockId={2}", instanceId, name, lockId);
            // lockId 0 marks an enter that failed: there is nothing to release.
            if (lockId != 0) m_Lock.ExitWriteLock();
        }
    }
}
