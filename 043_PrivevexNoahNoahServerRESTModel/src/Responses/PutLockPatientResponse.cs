using System;

namespace Privevex.Noah.NoahServerRESTModel.Responses
{
    /// <summary>
    /// Body of a reply.
    /// </summary>
    public class PutLockPatientResponse
    {
        /// <summary>
        /// True when the connection holds the lock; else the holder's user and connection follow.
        /// </summary>
        public bool Locked { get; set; }

        public int LockedByUserID { get; set; }

        public Guid LockedByConnectionGuid { get; set; }
    }
}
