using System;
using System.Collections.Generic;
using System.Linq;

namespace PatientManagerServer.ImportExport
{
    /// <summary>
    /// Maps a user of the archive (by the initials the archive uses) to the user of this database.
    /// </summary>
    internal class OldNewUser
    {
        public string OldUserInitials { get; private set; }
        public Guid OldUserGuid { get; private set; }
        public int NewUserID { get; private set; }
        public string NewUserInitials { get; private set; }
        public Guid NewUserGuid { get; private set; }

        public void NewUser(string oldInitials, Guid oldGuid, int newUserID, string newInitials, Guid newGuid)
        {
            OldUserInitials = oldInitials;
            OldUserGuid = oldGuid;
            NewUserID = newUserID;
            NewUserInitials = newInitials;
            NewUserGuid = newGuid;
        }

        /// <summary>
        /// The archive's user is this database's user: old and new are the same.
        /// </summary>
        public void IsExistingUser(int userID, string initials, Guid userGuid)
        {
            NewUser(initials, userGuid, userID, initials, userGuid);
        }
    }

    internal class OldNewUsers : List<OldNewUser>
    {
        /// <summary>
        /// The first mapping of these archive initials; InvalidOperationException when there is none.
        /// </summary>
        public OldNewUser Find(string oldInitials)
        {
            return this.First(u => u.OldUserInitials == oldInitials);
        }
    }
}
