/*
 * Repairs the User table with four set-based statements through an ISQLAccess: first the UserGUID
 * column, then the first, middle and last names, adding one label per part. A statement that
 * throws stops the rest and passes to the caller.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace PRIVEVEX.Noah.NoahSystemDBMaintenance.Repairers
{
    public class UserRepairer
    {
        private ISQLAccess _sqlAccess;

        public UserRepairer(ISQLAccess sqlAccess)
        {
            _sqlAccess = sqlAccess;
        }

        /// <summary>
        /// Runs before the session and patient repairers in Repairers, so their lookups see the
        /// repaired user rows.
        /// </summary>
        public void Repair(ref List<string> actions, ref List<string> errors)
        {
            this.RepairUserGUIDsInUserTable(ref actions, ref errors);
            this.RepairNamesInUserTable(ref actions, ref errors);
        }

        private void RepairUserGUIDsInUserTable(ref List<string> actions, ref List<string> errors)
        {
            this._sqlAccess.ExecuteNonQuery(Queries.UserQueries.FixUserGUIDInUserTableQuery());
            actions.Add("UserGUIDs TABLE row Default.");
        }

        private void RepairNamesInUserTable(ref List<string> actions, ref List<string> errors)
        {
            this._sqlAccess.ExecuteNonQuery(Queries.UserQueries.FixUserFirstNameInUserTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.UserQueries.FixUserMiddleNameInUserTableQuery());
            this._sqlAccess.ExecuteNonQuery(Queries.UserQueries.FixUserLastNameInUserTableQuery());
            actions.Add("Names TABLE row Default.");
        }
    }
}
