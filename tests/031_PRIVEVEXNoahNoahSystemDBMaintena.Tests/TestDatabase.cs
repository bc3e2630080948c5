/*
 * Creates a temporary folder holding an empty database file and a FastViews subfolder, and points
 * the maintenance code's static SdfFilePath and AppException.LogDir at them. It then opens a CESQL
 * connection and creates the tables from Schema. Exec, Rows and Scalar let tests seed rows and
 * read values back, and Dispose closes the connection and deletes the folder. Because the path and
 * the log folder are process-wide statics, only one instance should be live at a time, and tests
 * use each instance inside a using block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using PRIVEVEX.Noah.NoahSystemDBMaintenance;

namespace NoahSystemDBMaintenance.Tests
{
    /// <summary>
    /// A database file of the schema that the repairers' queries imply, opened through CESQL (the
    /// SQL Server Compact stand-in over SQLite); the folder also holds the fast views.
    /// </summary>
    public sealed class TestDatabase : IDisposable
    {
        /// <summary>
        /// Each table holds only the columns the tests seed or read. Over SQLite, an INTEGER
        /// PRIMARY KEY column takes automatic row IDs, so child-table inserts can leave ID out.
        /// </summary>
        private static readonly string[] Schema =
        {
            "CREATE TABLE BaseOwnerTable (ID INTEGER PRIMARY KEY, Name NVARCHAR(100))",
            "CREATE TABLE BaseVersionTable (Code NVARCHAR(100), IsBeta BIT)",
            "CREATE TABLE BaseUserTable (ID INTEGER PRIMARY KEY, CreateDate DATETIME, Initials NVARCHAR(10), UserGUID UNIQUEIDENTIFIER, FirstName NVARCHAR(50), MiddleName NVARCHAR(50), LastName NVARCHAR(50))",
            "CREATE TABLE BaseSessionTable (ID INTEGER PRIMARY KEY, PatientID INT, CreateDate DATETIME)",
            "CREATE TABLE BaseActionTable (ID INTEGER PRIMARY KEY, SessionID INT, CreateDate DATETIME, LastModifiedDate DATETIME, UserID INT, UserGUID UNIQUEIDENTIFIER, ActionGroup DATETIME, ActionGroupGUID UNIQUEIDENTIFIER)",
            "CREATE TABLE BaseGenerateTable (TableName NVARCHAR(100), LastID INT)",
            "CREATE TABLE Category (id INTEGER PRIMARY KEY, Name NVARCHAR(100), Color NVARCHAR(20), [Order] INT)",
            "CREATE TABLE Patient (ID INTEGER PRIMARY KEY, PatientNo INT, PatientGUID UNIQUEIDENTIFIER, CreateDate DATETIME, UserID INT, Gender INT, BirthDate DATETIME)",
            "CREATE TABLE PatientSetup (ID INTEGER PRIMARY KEY, PatientNo INT, Setup NVARCHAR(100))",
            "CREATE TABLE PatientComment (ID INTEGER PRIMARY KEY, PatientNo INT, Comment NVARCHAR(100))",
            "CREATE TABLE PatientCategory (ID INTEGER PRIMARY KEY, PatientNo INT, Category NVARCHAR(100), CreateDate DATETIME)",
            "CREATE TABLE PatientIdentification (ID INTEGER PRIMARY KEY, PatientNo INT, IDValue NVARCHAR(100), IDType INT, VisitID INT, NoVisitID BIT, CreateDate DATETIME, CreateTime DATETIME, UserID INT)",
            "CREATE TABLE PatientData (ID INTEGER PRIMARY KEY, PatientNo INT, DataName NVARCHAR(100), DataValue NVARCHAR(100), [ReadOnly] BIT, InitiallyExpanded BIT, Hidden BIT, TranslationID INT, NoTranslationID BIT, Style INT, UnitsID INT, NoUnitsID BIT, [Max] INT, NoMax BIT, [Min] INT, NoMin BIT, [Count] INT, CreateDate DATETIME, CreateTime DATETIME, UserID INT)",
        };

        public readonly string Folder;
        public readonly string FastViews;
        public readonly CESQL Sql;
        /// <summary>
        /// These are public fields, not properties, so a repairer can take them by ref. They keep
        /// collecting entries across every step a test runs.
        /// </summary>
        public List<string> Actions = new List<string>();
        public List<string> Errors = new List<string>();

        public TestDatabase()
        {
            // A GUID in "N" format gives each instance its own folder name, with no hyphens.
            Folder = Path.Combine(Path.GetTempPath(), "dbmaint-" + Guid.NewGuid().ToString("N"));
            FastViews = Path.Combine(Folder, "FastViews");
            Directory.CreateDirectory(FastViews);
            string file = Path.Combine(Folder, "Noah.Database.sdf");
            // The file is written empty so that one exists at the configured path. The tables are
            // created only after the connection opens.
            File.WriteAllBytes(file, new byte[0]);
            // This assignment and LogDir are set before the CESQL below is created and opened.
            PRIVEVEX.Noah.NoahSystemDBMaintenance.Properties.Settings.Default.SdfFilePath = file;
            // Logs go inside the test folder, so Dispose deletes them with everything else.
            AppException.LogDir = Path.Combine(Folder, "Logs");

            Sql = new CESQL();
            Sql.OpenConnection();
            foreach (string sql in Schema)
                Exec(sql);
        }

        public void Exec(string sql)
        {
            // A negative count from ExecuteNonQuery is treated as failure. The exception message
            // is the statement itself, so the failing seed or schema line can be seen.
            if (Sql.ExecuteNonQuery(sql) < 0)
                throw new InvalidOperationException(sql);
        }

        public DataRowCollection Rows(string sql)
        {
            // Returns the rows of the adapter result's first table, which callers index by row
            // number and column name.
            return Sql.ExecuteSqlCeAdapter(sql).Tables[0].Rows;
        }

        public object Scalar(string sql)
        {
            return Sql.ExecuteScalar(sql);
        }

        public void Dispose()
        {
            // The connection is closed before the folder is deleted. Delete errors are swallowed,
            // so a leftover folder cannot fail a test that has already passed.
            Sql.CloseConnection();
            try { Directory.Delete(Folder, true); } catch (Exception) { }
        }
    }
}
