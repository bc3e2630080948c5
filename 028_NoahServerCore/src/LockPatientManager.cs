using System;
using System.Collections.Generic;
using NoahServerLib;

namespace NoahServerCore
{
    /// <summary>
    /// The server's lock: set with its reason, and cleared, by an administrator's client. A patient
    /// is locked by one connection (and its user) at a time.
    /// </summary>
    public class LockPatientManager : ManagerIF, ILockPatientManager
    {
        readonly object lockObject = new object();
        bool serverLocked;
        string serverLockReason;
        readonly Dictionary<int, KeyValuePair<Guid, int>> patientLocks = new Dictionary<int, KeyValuePair<Guid, int>>();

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

        /// <summary>
        /// Locks a patient for a connection and its user; the connection that holds the lock may
        /// lock it again. Refused (false) while another connection holds it: the holder is returned.
        /// </summary>
        public bool LockPatient(int patientId, int userId, Guid connectionGuid, out int lockedByUserId, out Guid lockedByConnectionGuid)
        {
            lock (lockObject)
            {
                KeyValuePair<Guid, int> holder;
                if (!patientLocks.TryGetValue(patientId, out holder) || holder.Key == connectionGuid)
                    patientLocks[patientId] = holder = new KeyValuePair<Guid, int>(connectionGuid, userId);
                lockedByConnectionGuid = holder.Key;
                lockedByUserId = holder.Value;
            }
            NoahLogger.log.InfoFormat("LockPatientManager.LockPatient({0}, {1}, {2}): held by {3}", patientId, userId, connectionGuid, lockedByConnectionGuid);
            return lockedByConnectionGuid == connectionGuid;
        }

        /// <summary>
        /// Only the connection that holds the lock releases it.
        /// </summary>
        public bool UnlockPatient(int patientId, Guid connectionGuid)
        {
            lock (lockObject)
            {
                KeyValuePair<Guid, int> holder;
                return patientLocks.TryGetValue(patientId, out holder) && holder.Key == connectionGuid && patientLocks.Remove(patientId);
            }
        }

        /// <summary>
        /// The lock of the old connection passes to the new one in one step; a lock that a third
        /// connection holds stays and is returned.
        /// </summary>
        public bool UnlockLockPatient(int patientId, Guid oldConnectionGuid, int userId, Guid connectionGuid, out int lockedByUserId, out Guid lockedByConnectionGuid)
        {
            lock (lockObject)
            {
                UnlockPatient(patientId, oldConnectionGuid);
                return LockPatient(patientId, userId, connectionGuid, out lockedByUserId, out lockedByConnectionGuid);
            }
        }

        /// <summary>
        /// True while a connection other than this one holds the patient's lock.
        /// </summary>
        public bool IsPatientLockedByOther(int patientId, Guid connectionGuid)
        {
            lock (lockObject)
            {
                KeyValuePair<Guid, int> holder;
                return patientLocks.TryGetValue(patientId, out holder) && holder.Key != connectionGuid;
            }
        }

        public void UnlockAllPatients()
        {
            lock (lockObject)
                patientLocks.Clear();
            NoahLogger.log.Info("LockPatientManager.UnlockAllPatients()");
        }
    }
}
