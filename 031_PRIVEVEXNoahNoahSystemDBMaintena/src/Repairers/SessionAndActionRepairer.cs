/*
 * Repairs the Action and Session tables through an ISQLAccess, mixing set-based statements with
 * row-by-row updates. Repair assigns action groups, shortens action group GUIDs, and rebuilds
 * sessions and their links to actions. Inside a catch it then repairs per-action GUIDs and code
 * columns and repeats the group steps on the changed data. The GUID repair loads the problem
 * actions, looks up each one's user and session through local caches, and writes corrected user,
 * patient, session and action GUIDs one update at a time. Labels for finished steps go into the
 * shared actions list.
 */
using PRIVEVEX.Noah.NoahSystemDBMaintenance.Classes;
using PRIVEVEX.Noah.NoahSystemDBMaintenance.DataAccess;
using PRIVEVEX.Noah.NoahSystemDBMaintenance.Models;
using PRIVEVEX.Noah.NoahSystemDBMaintenance.Queries;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PRIVEVEX.Noah.NoahSystemDBMaintenance.Repairers
{
    public class SessionAndActionRepairer
    {
        private ISQLAccess _sqlAccess;

        public SessionAndActionRepairer(ISQLAccess sqlAccess)
        {
            _sqlAccess = sqlAccess;
        }

        /// <summary>
        /// Exceptions in the first three steps pass to the caller. Those inside the try are printed
        /// and swallowed, which skips the later steps in the try while the caller still goes on to
        /// the patient repair.
        /// </summary>
        public void Repair(ref List <string> actions, ref List <string> errors)
        {
            this.RepairActionGroupsInActionTable(ref actions, ref errors);
            this.RepairActionGroupGUIDsInActionTable(ref actions, ref errors);
            this.RepairSessionAndActionTables(ref actions, ref errors);
            try
            {
                this.RepairActionGUIDsInActionTable(ref actions, ref errors);
                this.RepairDevTypeCodesInActionTable(ref actions, ref errors);
                this.RepairDataFmtCodeStdsInActionTable(ref actions, ref errors);
                this.RepairDataTypeCodesInActionTable(ref actions, ref errors);
                // The group steps run again after the GUID and code repairs, so rows those steps
                // changed are regrouped; their labels are then recorded twice.
                this.RepairActionGroupsInActionTable(ref actions, ref errors);
                this.RepairActionGroupGUIDsInActionTable(ref actions, ref errors);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.ToString());
            }
        }

        /// <summary>
        /// Walks only the actions returned by SelectActionsWithProblemsQuery and issues up to four
        /// single-row updates for each.
        /// </summary>
        private void RepairActionGUIDsInActionTable(ref List<string> actions, ref List<string> errors)
        {
            var users = new List<User>();
            var sessions = new List<PRIVEVEX.Noah.NoahSystemDBMaintenance.Models.Session>();
            var actionRows = _sqlAccess.SelectQuery(ActionQueries.SelectActionsWithProblemsQuery());
            var rowCounter = 0;
            foreach (DataRow actionRow in actionRows.Rows)
            {
                // Rows with fewer than 18 columns are skipped before Models.Action reads them.
                if (actionRow.ItemArray.Length < 18) continue;

                var action = new Models.Action(actionRow);
                // Users and sessions are cached by GUID so each is fetched only once. A row whose
                // GUID differs from the action's is still cached, and lookups fall back to the
                // entry fetched for this action, which is the last one cached.
                if(users.Where(x => x.UserGUID == action.UserGUID).Count() == 0)
                {
                    // get users
                    var userRow = _sqlAccess.SelectQuery(UserQueries.SelectUserByUserIDQuery("UserGUID", action.UserID.ToString())).Rows[0];
                    users.Add(new User(userRow));
                }
                // As with users, Rows[0] throws when no row comes back, which ends this method and
                // the remaining steps of the try in Repair.
                if (sessions.Where(x => x.SessionGUID == action.SessionGUID).Count() == 0)
                {
                    // get sessions
                    var sessionRow = _sqlAccess.SelectQuery(SessionQueries.SelectSessionBySessionIDQuery(action.SessionID.ToString())).Rows[0];
                    sessions.Add(new Models.Session(sessionRow));
                }
                var user = users.Where(x => x.UserGUID == action.UserGUID).Count() > 0 ? users.Where(x => x.UserGUID == action.UserGUID).First() : users.Last();
                var session = sessions.Where(x => x.SessionGUID == action.SessionGUID).Count() > 0 ? sessions.Where(x => x.SessionGUID == action.SessionGUID).First() : sessions.Last();    

                // Each field is compared with the looked-up record and written only when it
                // differs.
                if(action.UserGUID != user.UserGUID)
                    this._sqlAccess.UpdateQuery(ActionQueries.DefaultActionUserGUID(action.ActionID, user.UserGUID));

                if(action.PatientGUID != session.PatientGUID)
                    this._sqlAccess.UpdateQuery(ActionQueries.DefaultActionPatientGUID(action.ActionID, session.PatientGUID));

                if(action.SessionGUID != session.SessionGUID)
                    this._sqlAccess.UpdateQuery(ActionQueries.DefaultActionSessionGUID(action.ActionID, session.SessionGUID));

                // get last action with a valid actionguid
                if (action.ActionGUID == action.ActionID.ToString())
                {
                    // An ActionGUID equal to the ActionID text is replaced by PatientGUID#n. The
                    // query gets the patient GUID and a %-wrapped LIKE pattern containing it, and
                    // only the first returned row is read.
                    var lastRows = this._sqlAccess.SelectQuery(ActionQueries.SelectLastActionByPatientGUIDActionGUIDQuery(session.PatientGUID, $"%{session.PatientGUID}%")).Rows;
                    // Example: a last GUID P7#12 splits into P7 and 12, so num is 13 and this
                    // action becomes P7#13.
                    var values = lastRows.Count > 0 ? new Models.Action(lastRows[0]).ActionGUID.Split('#') : new string[0];
                    // Without an earlier patient-based GUID, or a numbered one, the count starts at 1.
                    var num = (values.Length > 1 && Int32.TryParse(values[1], out int last) ? last : 0) + 1;
                    this._sqlAccess.UpdateQuery(ActionQueries.DefaultActionActionGUID(action.ActionID, $@"{session.PatientGUID}#{num}"));
                }

                ++rowCounter;
                // Prints a progress line after rows 100, 200 and so on.
                if (rowCounter % 100 == 0)
                    Console.WriteLine($" RepairActionGUIDsInActionTable: Counter: {rowCounter} at {System.DateTime.Now}");
            }

            actions.Add("Action GUIDs.");
        }

        private void RepairDevTypeCodesInActionTable(ref List<string> actions, ref List<string> errors)
        {
            this._sqlAccess.ExecuteNonQuery(ActionQueries.FixDevTypeCodeInActionTableQuery());
            actions.Add("DevTypeCode in ActionTable");
        }

        private void RepairDataTypeCodesInActionTable(ref List<string> actions, ref List<string> errors)
        {
            this._sqlAccess.ExecuteNonQuery(ActionQueries.FixDataTypeCodeInActionTableQuery());
            actions.Add("DataTypeCode in ActionTable");
        }


        private void RepairDataFmtCodeStdsInActionTable(ref List<string> actions, ref List<string> errors)
        {
            this._sqlAccess.ExecuteNonQuery(ActionQueries.FixDataFmtCodeStdInActionTableQuery());
            actions.Add("DataFmtCodeStd in ActionTable");
        }

        private void RepairActionGroupsInActionTable(ref List<string> actions, ref List<string> errors)
        {
            // Each returned group that is not a system group gets '2000' under Ndx_ActionGroup.
            // Every system group then gets '0100', including those absent from the table.
            var actionGroupRows = this._sqlAccess.SelectQuery(ActionTableIndexMapQueries.SelectActionGroups());
            var systemGroups = new List<string>
            {
                "PatientAndSession",
                "PatientSetup",
                "PatientID",
                "PatientComment",
                "ProgCalVariables",
                "MissingEvents",
                "LoadSPreferences",
                "Vision_V2000" // being phased out
            };
            foreach (DataRow actionGroupRow in actionGroupRows.Rows)
            {
                // List.Contains is an exact, case-sensitive match, so patientsetup in lower case
                // counts as a non-system group.
                if(!systemGroups.Contains(actionGroupRow["ActionGroup"].ToString()))
                        this._sqlAccess.UpdateQuery(ActionQueries.DefaultActionGroupQuery("2000", "Ndx_ActionGroup", actionGroupRow["ActionGroup"].ToString()));
            }
            foreach (var systemGroup in systemGroups)
            {
                this._sqlAccess.UpdateQuery(ActionQueries.DefaultActionGroupQuery("0100", "Ndx_ActionGroup", systemGroup));
            }

            actions.Add("Action Groups.");
        }

        private void RepairActionGroupGUIDsInActionTable(ref List<string> actions, ref List<string> errors)
        {
            // Only actions selected by first key '2000' on Ndx_VersNo are examined.
            var actions2000 = this._sqlAccess.SelectQuery(ActionQueries.DefaultSelectActionsByFirstKeyQuery("2000", "Ndx_VersNo"));
            var rowCounter = 0;
            foreach (DataRow action2000 in actions2000.Rows)
            {
                var action = new Models.Action(action2000);
                var GUIDs = action.ActionGroupGUID.Split('\\');
                // Keeps the second and third backslash-separated parts, so a\b\c\d becomes b\c;
                // values with fewer than three parts are left unchanged.
                if (GUIDs.Length > 2)
                    this._sqlAccess.UpdateQuery(ActionQueries.UpdateActionIDActionFieldEqualToQuery("ActionGroupGUID", $@"{GUIDs[1]}\{GUIDs[2]}", action.ActionID));

                ++rowCounter;
                if (rowCounter % 100 == 0)
                    Console.WriteLine($" RepairActionGroupGUIDsInActionTable: Counter: {rowCounter} at {System.DateTime.Now}");
            }

            actions.Add("Action Group GUIDs.");
        }

        private void RepairSessionAndActionTables(ref List<string> actions, ref List<string> errors)
        {
            // Duplicate sessions are deleted before sessions are formed from actions, and the
            // actions' group and session GUIDs are set last, once those sessions exist.
            this._sqlAccess.ExecuteNonQuery(SessionAndActionQueries.DeleteDuplicateSessionsQuery());
            this._sqlAccess.ExecuteNonQuery(SessionAndActionQueries.FormSessionsFromActionGroupGUIDQuery());
            this._sqlAccess.ExecuteNonQuery(SessionAndActionQueries.FormSessionsFromActionGroupQuery());
            this._sqlAccess.ExecuteNonQuery(SessionAndActionQueries.SetActionActionGroupsGUIDsFromFirstAction2000GroupQuery());
            this._sqlAccess.ExecuteNonQuery(SessionAndActionQueries.SetActionSessionGUIDQuery());

            actions.Add("SessionGUIDs and ActionGroupGUIDs and tables.");
        }
    }
}
