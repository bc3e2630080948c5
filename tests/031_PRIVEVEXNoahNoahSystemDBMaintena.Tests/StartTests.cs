/*
 * Tests the maintenance tool's start-up checks and two of its repair steps, each against its own
 * TestDatabase. CESQL's table lookup and DbUpgradeCls's version check are run against a row in
 * BaseVersionTable. Two repair steps run next: UserRepairer on BaseUserTable, and the location
 * step on files in the fast-view folder. The asserts look at the database, the files and the
 * db.Actions and db.Errors lists. The tests set static members such as
 * DbUpgradeCls.UpgradeCorePath and CoreSettingsAPI.SQLAcess, so the class sits in a collection
 * that runs without parallelism.
 */
using System;
using System.Diagnostics;
using System.IO;
using PRIVEVEX.Noah.NoahSystemDBMaintenance;
using PRIVEVEX.Noah.NoahSystemDBMaintenance.Repairers;
using SettingsCollection;
using Xunit;

namespace NoahSystemDBMaintenance.Tests
{
    /// <summary>
    /// Tests in this collection never run alongside other collections, so the static paths and the
    /// access object they set can't be changed by another test midway.
    /// </summary>
    [CollectionDefinition("database", DisableParallelization = true)]
    public class DatabaseCollection
    {
    }

    /// <summary>
    /// MainWindow's start: the database type from BaseOwnerTable, then the version check that
    /// shuts down on a mismatch.
    /// </summary>
    [Collection("database")]
    public class StartTests
    {
        [Fact]
        public void Start_PicksCompactByOwnerTable_AndComparesVersionWithUpgradeCore()
        {
            using (var db = new TestDatabase())
            {
                // Copies the assembly that holds CESQL to the upgrade-core path, so the check
                // reads that file's version as the expected one.
                string core = Path.Combine(db.Folder, "DatabaseUpgrade", "Noah.Database.Upgrade.Core.dll");
                Directory.CreateDirectory(Path.GetDirectoryName(core));
                File.Copy(typeof(CESQL).Assembly.Location, core);
                DbUpgradeCls.UpgradeCorePath = core;
                FileVersionInfo v = FileVersionInfo.GetVersionInfo(core);
                // Builds the Code from the file's major, minor and build parts, then zeros and
                // False; a 5.1.2 file gives '5,1,2,0,0,0,False', which must compare equal.
                db.Exec("INSERT INTO BaseVersionTable (Code, IsBeta) VALUES ('" + v.FileMajorPart + "," + v.FileMinorPart + "," + v.FileBuildPart + ",0,0,0,False', 0)");

                Assert.True(new CESQL().TableExist("BaseOwnerTable"));
                Assert.False(new CESQL().TableExist("NoSuchTable"));

                CoreSettingsAPI.SQLAcess = null;
                DbUpgradeResult result;
                Assert.True(DbUpgradeCls.IsDbVersionEqual(out result));

                // With Code set to 5.9.9 the versions differ, and the result reports the database
                // version as the first three parts joined by dots.
                db.Exec("UPDATE BaseVersionTable SET Code = '5,9,9,0,0,0,False'");
                Assert.False(DbUpgradeCls.IsDbVersionEqual(out result));
                Assert.Equal("5.9.9", result.DatabaseVersion);
                Assert.Contains("5.9.9", result.ToString());
            }
        }

        [Fact]
        public void Start_WithoutUpgradeCoreOrDatabaseFile_VersionIsNotEqual()
        {
            using (var db = new TestDatabase())
            {
                db.Exec("INSERT INTO BaseVersionTable (Code, IsBeta) VALUES ('1,0,0,0,0,0,False', 0)");
                // No file exists here, so no expected version can be read: the check fails and
                // ExpectedVersion stays null.
                DbUpgradeCls.UpgradeCorePath = Path.Combine(db.Folder, "missing.dll");
                CoreSettingsAPI.SQLAcess = db.Sql;
                DbUpgradeResult result;
                Assert.False(DbUpgradeCls.IsDbVersionEqual(out result));
                Assert.Null(result.ExpectedVersion);
                // Cleared before db is disposed, so later code does not use this test's access
                // object.
                CoreSettingsAPI.SQLAcess = null;
            }

            // With the .sdf path pointing at a file that doesn't exist, TableExist throws instead
            // of returning false.
            PRIVEVEX.Noah.NoahSystemDBMaintenance.Properties.Settings.Default.SdfFilePath = Path.Combine(Path.GetTempPath(), "no-such.sdf");
            Assert.ThrowsAny<Exception>(() => new CESQL().TableExist("BaseOwnerTable"));
        }

        [Fact]
        public void UserStep_FillsUserDefaults()
        {
            using (var db = new TestDatabase())
            {
                db.Exec("INSERT INTO BaseUserTable (ID, CreateDate, Initials) VALUES (1, '2020-01-01 00:00:00.000', 'AB')");
                Assert.Null(Helper.GetAllUsers(db.Sql)[0].UserGuid);

                // The user row has no GUID and no names: the repair gives it a new GUID and empty
                // first and last names, and logs two actions.
                new UserRepairer(db.Sql).Repair(ref db.Actions, ref db.Errors);

                var user = Helper.GetAllUsers(db.Sql)[0];
                Assert.NotEqual(Guid.Empty, user.UserGuid.Value);
                Assert.Equal("", db.Scalar("SELECT FirstName FROM BaseUserTable"));
                Assert.Equal("", db.Scalar("SELECT LastName FROM BaseUserTable"));
                Assert.Equal(2, db.Actions.Count);
            }
        }

        [Fact]
        public void LocationStep_RenamesToFastViewExtension_ReportsTakenName()
        {
            const string ext = "_1X_Zoom_90DPI.jpg";
            using (var db = new TestDatabase())
            {
                // 17.jpg can be renamed. 18.jpg can't, because its target name already exists, so
                // it gives the single error. notes.txt is left as it is.
                File.WriteAllText(Path.Combine(db.FastViews, "17.jpg"), "");
                File.WriteAllText(Path.Combine(db.FastViews, "18.jpg"), "");
                File.WriteAllText(Path.Combine(db.FastViews, "18" + ext), "");
                File.WriteAllText(Path.Combine(db.FastViews, "notes.txt"), "");

                Location.RepairLocationExtenssionRepair(db.Sql, db.Actions, db.Errors, db.FastViews, ext);

                Assert.True(File.Exists(Path.Combine(db.FastViews, "17" + ext)));
                Assert.False(File.Exists(Path.Combine(db.FastViews, "17.jpg")));
                Assert.True(File.Exists(Path.Combine(db.FastViews, "notes.txt")));
                Assert.Single(db.Actions);
                Assert.Contains("18.jpg", Assert.Single(db.Errors));
            }
        }
    }
}
