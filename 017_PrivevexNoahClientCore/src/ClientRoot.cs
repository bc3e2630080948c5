using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Privevex.Noah.ClientCore
{
    /// <summary>
    /// Root of the client engine, one a process (NoahClientSingleton): the keep-alive timer,
    /// standby and resume around sleep, and the current patient and user.
    /// This build holds no server connection: a ping is logged and stamped, nothing is sent.
    /// </summary>
    public class ClientRoot
    {
        private readonly NoahClient m_Client;
        private readonly Timer m_PingTimer;

        /// <summary>
        /// Milliseconds between keep-alive pings; read when the timer is enabled.
        /// </summary>
        public int PingInterval = 30000;

        public bool PingTimerEnabled { get; private set; }
        public bool IsStandby { get; private set; }
        public DateTime LastPing { get; private set; }

        /// <summary>
        /// 0 when no patient (user) is selected.
        /// </summary>
        public int CurrentPatientID { get; set; }
        public int CurrentUserID { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ClientRoot(NoahClient nc)
        {
            m_Client = nc;
            m_PingTimer = new Timer(PingTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PingTimerEnable(bool enable)
        {
            lock (m_PingTimer)
            {
                int interval = enable ? PingInterval : Timeout.Infinite;
                m_PingTimer.Change(interval, interval);
                PingTimerEnabled = enable;
            }
            log4net.l.log.DebugFormat("ClientRoot.PingTimerEnable({0})", enable);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PingTimerCallback(object state)
        {
            Ping();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Ping()
        {
            LastPing = DateTime.Now;
            if (log4net.l.log.IsDebugEnabled) log4net.l.log.DebugFormat("ClientRoot.Ping() InstanceID={0}", m_Client.InstanceID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Standby()
        {
            IsStandby = true;
            log4net.l.log.Info("ClientRoot.Standby()");
        }

        /// <param name="reconnect">true pings at once instead of waiting for the timer's first interval.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Resume(bool reconnect)
        {
            IsStandby = false;
            log4net.l.log.InfoFormat("ClientRoot.Resume({0})", reconnect);
            if (reconnect) Ping();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetPatientAndUser()
        {
            log4net.l.log.InfoFormat("ClientRoot.ResetPatientAndUser() patient={0} user={1}", CurrentPatientID, CurrentUserID);
            CurrentPatientID = 0;
            CurrentUserID = 0;
        }
    }
}
