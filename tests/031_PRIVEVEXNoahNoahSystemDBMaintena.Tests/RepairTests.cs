/*
 * Each test opens a fresh TestDatabase, seeds rows and fast-view files with known faults, and
 * calls one or two repair steps. Every step gets the database's CESQL connection and the same
 * Actions and Errors lists, and the test then checks the tables, the files and both lists. The
 * class is in the "database" collection, so xUnit runs these tests one after another. That matters
 * because TestDatabase sets process-wide static paths.
 */
using System;
using System.IO;
using System.Linq;
using PRIVEVEX.Noah.NoahSystemDBMaintenance;
using PRIVEVEX.Noah.NoahSystemDBMaintenance.Repairers;
using Xunit;

namespace NoahSystemDBMaintenance.Tests
{
    /// <summary>
    /// The repair steps of MainWindow's Repair button, in its order, on a database seeded with
    /// faults.
    /// </summary>
    [Collection("database")]
    public class RepairTests
    {
        /// <summary>
        /// Suffix joined to an action ID to name its fast-view file. The same value goes to both
        /// Action steps, so the files written here are the ones the steps look at.
        /// </summary>
        private const string Ext = "_1X_Zoom_90DPI.jpg";

        [Fact]
        public void ActionSteps_AlignActionGroupsAndDeleteOrphanedFastViews()
        {
            using (var db = new TestDatabase())
            {
                // u is the one user GUID for all rows. g1 and g2 go to two actions that share an
                // ActionGroup time, and g3 goes to two actions whose times differ.
                Guid g1 = Guid.NewGuid(), g2 = Guid.NewGuid(), g3 = Guid.NewGuid(), u = Guid.NewGuid();
                db.Exec("INSERT INTO BaseSessionTable (ID, PatientID, CreateDate) VALUES (1, 1, '2024-03-05 09:00:00.000')");
                // Template placeholders: {0} is the action ID, {1} the ActionGroup time and {2}
                // the ActionGroupGUID. All rows belong to session 1.
                string row = "INSERT INTO BaseActionTable (ID, SessionID, CreateDate, LastModifiedDate, UserID, UserGUID, ActionGroup, ActionGroupGUID) VALUES ({0}, 1, '2024-03-05 09:00:00.000', '2024-03-05 09:00:00.000', 1, '" + u + "', '{1}', '{2}')";
                // Actions 1 and 2 share a group time but carry different GUIDs. Actions 3 and 4
                // share g3 but carry different times (10:00 and 11:00).
                db.Exec(string.Format(row, 1, "2024-03-05 09:00:00.000", g1));
                db.Exec(string.Format(row, 2, "2024-03-05 09:00:00.000", g2));
                db.Exec(string.Format(row, 3, "2024-03-05 10:00:00.000", g3));
                db.Exec(string.Format(row, 4, "2024-03-05 11:00:00.000", g3));
                // Action 1 exists, so its file must stay. No action has ID 99, so that file is an
                // orphan.
                File.WriteAllText(Path.Combine(db.FastViews, "1" + Ext), "");
                File.WriteAllText(Path.Combine(db.FastViews, "99" + Ext), "");

                PRIVEVEX.Noah.NoahSystemDBMaintenance.Repairers.Action.RepairActions_Actiongroup_And_Files(db.Sql, db.Actions, db.Errors, db.FastViews, Ext);
                PRIVEVEX.Noah.NoahSystemDBMaintenance.Repairers.Action.RepairActionGroups_And_Files(db.Sql, db.Actions, db.Errors, db.FastViews, Ext);

                // The expected outcome: action 2 takes action 1's GUID (g1), action 4 takes action
                // 3's 10:00 time, the orphan file is deleted, and the two steps together log three
                // actions and no error.
                Assert.Empty(db.Errors);
                Assert.Equal(g1.ToString(), db.Scalar("SELECT ActionGroupGUID FROM BaseActionTable WHERE ID = 2").ToString());
                Assert.Equal(new DateTime(2024, 3, 5, 10, 0, 0), Convert.ToDateTime(db.Scalar("SELECT ActionGroup FROM BaseActionTable WHERE ID = 4")));
                Assert.True(File.Exists(Path.Combine(db.FastViews, "1" + Ext)));
                Assert.False(File.Exists(Path.Combine(db.FastViews, "99" + Ext)));
                Assert.Equal(3, db.Actions.Count);
            }
        }

        /// <summary>
        /// Unlike the previous test's rows, this action row leaves UserGUID out, so the column is
        /// null. The test expects one error for the whole session and no action logged.
        /// </summary>
        [Fact]
        public void ActionSteps_SessionWithUnreadableAction_GoesToErrors()
        {
            using (var db = new TestDatabase())
            {
                db.Exec("INSERT INTO BaseSessionTable (ID, PatientID, CreateDate) VALUES (7, 1, '2024-03-05 09:00:00.000')");
                db.Exec("INSERT INTO BaseActionTable (ID, SessionID, CreateDate, LastModifiedDate, UserID, ActionGroup, ActionGroupGUID) VALUES (1, 7, '2024-03-05 09:00:00.000', '2024-03-05 09:00:00.000', 1, '2024-03-05 09:00:00.000', '" + Guid.NewGuid() + "')");

                PRIVEVEX.Noah.NoahSystemDBMaintenance.Repairers.Action.RepairActions_Actiongroup_And_Files(db.Sql, db.Actions, db.Errors, db.FastViews, Ext);

                // Assert.Single also fails if more than one error is reported. The error text must
                // start with the session ID.
                Assert.StartsWith("Session 7:", Assert.Single(db.Errors));
                Assert.Empty(db.Actions);
            }
        }

        /// <summary>
        /// Three colours cover three cases. A hex value without "#" is mended, a name that is not
        /// hex is left as it is and reported, and a valid "#RRGGBB" value is left alone.
        /// </summary>
        [Fact]
        public void ColorTable_AddsMissingHash_ReportsOtherInvalidColours()
        {
            using (var db = new TestDatabase())
            {
                db.Exec("INSERT INTO Category (id, Name, Color, [Order]) VALUES (1, 'a', 'FF0000', 1)");
                db.Exec("INSERT INTO Category (id, Name, Color, [Order]) VALUES (2, 'b', 'red', 2)");
                db.Exec("INSERT INTO Category (id, Name, Color, [Order]) VALUES (3, 'c', '#00FF00', 3)");

                ColorTable.RepairColorTableConsistency(db.Sql, db.Actions, db.Errors);

                // Only row 1 changes (FF0000 becomes #FF0000), giving exactly one action. Row 2's
                // "red" is kept and reported by its category ID.
                Assert.Equal(new[] { "#FF0000", "red", "#00FF00" }, db.Rows("SELECT Color FROM Category ORDER BY id").Cast<System.Data.DataRow>().Select(r => r[0].ToString()));
                Assert.Single(db.Actions);
                Assert.Contains("Category 2", Assert.Single(db.Errors));
            }
        }

        /// <summary>
        /// The Patient table's highest ID is 5 but LastID says 2, so LastID is expected to be
        /// raised to 5. The 'Missing' entry names no table and should yield one error containing
        /// that name.
        /// </summary>
        [Fact]
        public void GenerateApi_RaisesLastIDBelowHighestID_ReportsUnknownTable()
        {
            using (var db = new TestDatabase())
            {
                db.Exec("INSERT INTO Patient (ID, PatientNo) VALUES (5, 5)");
                db.Exec("INSERT INTO BaseGenerateTable (TableName, LastID) VALUES ('Patient', 2)");
                db.Exec("INSERT INTO BaseGenerateTable (TableName, LastID) VALUES ('Missing', 1)");

                GenerateApi.RepairGenerateTableConsistency(db.Sql, db.Errors);

                Assert.Equal(5, Convert.ToInt32(db.Scalar("SELECT LastID FROM BaseGenerateTable WHERE TableName = 'Patient'")));
                Assert.Contains("Missing", Assert.Single(db.Errors));
            }
        }

        /// <summary>
        /// Patient 1 is complete and should survive. Patient 2 and the rows in the child tables
        /// each carry one kind of fault, and each assertion below checks the mend or deletion
        /// expected for it.
        /// </summary>
        [Fact]
        public void PatientStep_MendsPatientTablesAndDeletesOrphansAndDuplicates()
        {
            using (var db = new TestDatabase())
            {
                // User 3 is the only user in the database. UserID 99, used below, matches no user
                // and is expected to be replaced by 3.
                db.Exec("INSERT INTO BaseUserTable (ID, Initials) VALUES (3, 'AB')");
                db.Exec("INSERT INTO Patient (ID, PatientNo, PatientGUID, CreateDate, UserID, Gender, BirthDate) VALUES (1, 1, '" + Guid.NewGuid() + "', '2020-01-01 00:00:00.000', 3, 1, '1950-01-01 00:00:00.000')");
                // Patient 2 has no number, GUID or create date, an unknown user, gender 7 and a
                // birth date in a future year. The test expects 2, a GUID, a date, user 3, gender
                // 0 and a null birth date.
                db.Exec("INSERT INTO Patient (ID, PatientNo, PatientGUID, CreateDate, UserID, Gender, BirthDate) VALUES (2, NULL, NULL, NULL, 99, 7, '2030-01-01 00:00:00.000')");
                db.Exec("INSERT INTO PatientSetup (PatientNo, Setup) VALUES (1, 'kept')");
                // Patient number 42 matches no patient, so this setup row should be deleted, while
                // the 'kept' row stays.
                db.Exec("INSERT INTO PatientSetup (PatientNo, Setup) VALUES (42, 'orphan')");
                db.Exec("INSERT INTO PatientComment (PatientNo, Comment) VALUES (NULL, 'orphan')");
                db.Exec("INSERT INTO PatientCategory (PatientNo, Category, CreateDate) VALUES (1, 'A', '2020-01-01 00:00:00.000')");
                // This row repeats the one above except for a null CreateDate. Exactly one
                // category row should remain.
                db.Exec("INSERT INTO PatientCategory (PatientNo, Category, CreateDate) VALUES (1, 'A', NULL)");
                // All identification fields are null and the user is unknown. The test expects an
                // empty IDValue, NoVisitID set to 1 and UserID 3.
                db.Exec("INSERT INTO PatientIdentification (PatientNo, IDValue, IDType, VisitID, NoVisitID, UserID) VALUES (1, NULL, NULL, NULL, NULL, 99)");
                string data = "INSERT INTO PatientData (PatientNo, DataName, DataValue, [ReadOnly], InitiallyExpanded, Hidden, TranslationID, NoTranslationID, Style, UnitsID, NoUnitsID, [Max], NoMax, [Min], NoMin, [Count], CreateDate, CreateTime, UserID) VALUES ({0})";
                db.Exec(string.Format(data, "1, 'x', 'v', 0, 0, 0, 0, 1, 0, 0, 1, 0, 1, 0, 1, 0, '2020-01-01 00:00:00.000', '2020-01-01 00:00:00.000', 3"));
                // Same patient and data name as the row above, but with ReadOnly, TranslationID
                // and NoTranslationID null. One PatientData row should remain, and "PatientData"
                // should appear among the actions.
                db.Exec(string.Format(data, "1, 'x', 'v', NULL, 0, 0, NULL, NULL, 0, 0, 1, 0, 1, 0, 1, 0, '2020-01-01 00:00:00.000', '2020-01-01 00:00:00.000', 3"));

                // Repair takes both lists by ref, which is why TestDatabase exposes them as
                // fields.
                new PatientRepairer(db.Sql).Repair(ref db.Actions, ref db.Errors);

                var p = db.Rows("SELECT PatientNo, PatientGUID, CreateDate, UserID, Gender, BirthDate FROM Patient WHERE ID = 2")[0];
                Assert.Equal(2, Convert.ToInt32(p["PatientNo"]));
                Assert.NotEqual(DBNull.Value, p["PatientGUID"]);
                Assert.NotEqual(DBNull.Value, p["CreateDate"]);
                Assert.Equal(3, Convert.ToInt32(p["UserID"]));
                Assert.Equal(0, Convert.ToInt32(p["Gender"]));
                Assert.Equal(DBNull.Value, p["BirthDate"]);
                Assert.Equal("kept", db.Scalar("SELECT Setup FROM PatientSetup"));
                Assert.Equal(1, Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM PatientSetup")));
                Assert.Equal(0, Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM PatientComment")));
                Assert.Equal(1, Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM PatientCategory")));
                Assert.Equal(1, Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM PatientData")));
                var id = db.Rows("SELECT IDValue, IDType, VisitID, NoVisitID, UserID FROM PatientIdentification")[0];
                Assert.Equal("", id["IDValue"]);
                Assert.Equal(1, Convert.ToInt32(id["NoVisitID"]));
                Assert.Equal(3, Convert.ToInt32(id["UserID"]));
                Assert.Contains("PatientData", db.Actions);
            }
        }
    }
}
