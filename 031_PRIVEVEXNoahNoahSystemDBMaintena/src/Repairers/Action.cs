/*
 * Repairs the grouping of rows in BaseActionTable and deletes fast view files left without an
 * action. Both public repairs load every session's actions through GetActionsBySession and group
 * them. In each group, the value held by the lowest-ID action is written into the group's other
 * rows, and RepairFastViewFiles runs afterwards. RepairActions_Actiongroup_And_Files groups by
 * ActionGroup within each session and aligns the GUIDs; RepairActionGroups_And_Files groups by
 * GUID across all sessions and aligns ActionGroup. Each change adds a message to the caller's
 * actions list, and each failure adds one to its errors list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace PRIVEVEX.Noah.NoahSystemDBMaintenance.Repairers
{
    /// <summary>
    /// Repairs the action groups of BaseActionTable (actions of one group share its date and time
    /// and its GUID) and the fast view files of the actions, named "ActionID" + extension.
    /// </summary>
    public static class Action
    {
        /// <summary>
        /// Within a session, actions with the same ActionGroup get the ActionGroupGUID of the
        /// group's first action. A session whose actions cannot be read goes to the errors.
        /// </summary>
        public static void RepairActions_Actiongroup_And_Files(ISQLAccess sqlAccess, List<string> actions, List<string> errors, string fastViewsFolderPath, string fastViewsFileExtension)
        {
            foreach (List<Models.Action> sessionActions in GetActionsBySession(sqlAccess, errors))
            {
                // Grouping happens per session, so the same ActionGroup number in two sessions
                // forms two separate groups.
                foreach (var group in sessionActions.GroupBy(a => a.ActionGroup))
                {
                    // The lowest ID is the reference, e.g. IDs 5 (GUID A), 8 (GUID B) and 9 (GUID
                    // A) leave 5 and 9 as they are and set 8 to A.
                    Models.Action first = group.OrderBy(a => a.ID).First();
                    foreach (Models.Action action in group.Where(a => a.ActionGroupGUID != first.ActionGroupGUID))
                    {
                        // A negative result from ExecuteNonQuery is treated as a failure and
                        // recorded, and the loop goes on with the next action.
                        if (sqlAccess.ExecuteNonQuery("UPDATE BaseActionTable SET ActionGroupGUID = @p0 WHERE ID = @p1", first.ActionGroupGUID, action.ID) < 0)
                            errors.Add("Action " + action.ID + ": ActionGroupGUID could not be set");
                        else
                            actions.Add("Action " + action.ID + ": ActionGroupGUID of its action group " + first.ActionGroupGUID);
                    }
                }
            }
            RepairFastViewFiles(sqlAccess, actions, errors, fastViewsFolderPath, fastViewsFileExtension);
        }

        /// <summary>
        /// Actions with the same ActionGroupGUID get the ActionGroup of the group's first action.
        /// </summary>
        public static void RepairActionGroups_And_Files(ISQLAccess sqlAccess, List<string> actions, List<string> errors, string fastViewsFolderPath, string fastViewsFileExtension)
        {
            // Sessions are flattened into one list, so a GUID shared by actions of different
            // sessions forms a single group, and all of them take its first action's ActionGroup.
            List<Models.Action> all = GetActionsBySession(sqlAccess, errors).SelectMany(a => a).ToList();
            foreach (var group in all.GroupBy(a => a.ActionGroupGUID))
            {
                Models.Action first = group.OrderBy(a => a.ID).First();
                foreach (Models.Action action in group.Where(a => a.ActionGroup != first.ActionGroup))
                {
                    // E.g. GUID G on ID 2 (group 1) and ID 6 (group 3): action 6 is set to group
                    // 1.
                    if (sqlAccess.ExecuteNonQuery("UPDATE BaseActionTable SET ActionGroup = @p0 WHERE ID = @p1", first.ActionGroup, action.ID) < 0)
                        errors.Add("Action " + action.ID + ": ActionGroup could not be set");
                    else
                        actions.Add("Action " + action.ID + ": ActionGroup of its action group " + first.ActionGroupGUID);
                }
            }
            RepairFastViewFiles(sqlAccess, actions, errors, fastViewsFolderPath, fastViewsFileExtension);
        }

        /// <summary>
        /// Returns one list per session. If the sessions cannot be read, it returns an empty list.
        /// A session whose actions fail to load is noted in errors and left out, so the other
        /// sessions are still repaired.
        /// </summary>
        private static List<List<Models.Action>> GetActionsBySession(ISQLAccess sqlAccess, List<string> errors)
        {
            List<List<Models.Action>> list = new List<List<Models.Action>>();
            List<Models.Session> sessions = Helper.GetSessions(sqlAccess, 0, int.MaxValue);
            if (sessions == null)
                return list;

            foreach (Models.Session session in sessions)
            {
                try
                {
                    List<Models.Action> sessionActions = Helper.GetActions(sqlAccess, session.ID, 0, int.MaxValue);
                    if (sessionActions != null)
                        list.Add(sessionActions);
                }
                catch (Exception ex)
                {
                    errors.Add("Session " + session.ID + ": " + ex.Message);
                }
            }
            return list;
        }

        /// <summary>
        /// Deletes the fast view files whose action no longer exists.
        /// </summary>
        private static void RepairFastViewFiles(ISQLAccess sqlAccess, List<string> actions, List<string> errors, string fastViewsFolderPath, string fastViewsFileExtension)
        {
            // A missing folder means there is nothing to clean, and it is not reported as an
            // error.
            if (!Directory.Exists(fastViewsFolderPath))
                return;

            DataSet set = sqlAccess.ExecuteSqlCeAdapter("SELECT ID FROM BaseActionTable");
            if (set == null)
            {
                errors.Add("Fast views: the actions could not be read");
                return;
            }
            // All action IDs are loaded once into a set, so each file needs only a lookup instead
            // of a query.
            HashSet<int> ids = new HashSet<int>(set.Tables[0].Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["ID"])));

            foreach (string file in Directory.GetFiles(fastViewsFolderPath, "*" + fastViewsFileExtension))
            {
                string name = Path.GetFileName(file);
                int id;
                // The extension is cut off and the rest must parse as an integer, e.g. with
                // extension .xml, 123.xml gives 123 and is deleted only if no action 123 exists,
                // while notes.xml is skipped.
                if (!int.TryParse(name.Substring(0, name.Length - fastViewsFileExtension.Length), out id) || ids.Contains(id))
                    continue;
                try
                {
                    // A file that cannot be deleted is recorded, and the loop goes on with the
                    // next file.
                    File.Delete(file);
                    actions.Add("Fast view " + name + " deleted, its action " + id + " does not exist");
                }
                catch (Exception ex)
                {
                    errors.Add("Fast view " + name + ": " + ex.Message);
                }
            }
        }
    }
}
