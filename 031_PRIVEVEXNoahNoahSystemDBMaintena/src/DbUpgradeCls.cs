using System;
using System.Diagnostics;
using System.IO;
using SettingsCollection;

namespace PRIVEVEX.Noah.NoahSystemDBMaintenance
{
    /// <summary>
    /// Compares the version of the database (the first three fields of BaseVersionTable's Code)
    /// with the version that the database upgrade expects (the file version of the upgrade core in
    /// the common files, see MainWindow.NoahCommenPath).
    /// </summary>
    public static class DbUpgradeCls
    {
        public static string UpgradeCorePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), "Noah Medical AG", "Noah", "DatabaseUpgrade", "Noah.Database.Upgrade.Core.dll");

        /// <summary>
        /// Uses CoreSettingsAPI.SQLAcess once the repair run has set it; before that it opens the
        /// database the way MainWindow picks it.
        /// </summary>
        public static bool IsDbVersionEqual(out DbUpgradeResult result)
        {
            result = new DbUpgradeResult();

            ISQLAccess sqlAccess = CoreSettingsAPI.SQLAcess;
            bool opened = sqlAccess == null;
            if (opened)
            {
                bool isCESQL = false;
                try { isCESQL = new CESQL().TableExist("BaseOwnerTable"); } catch (Exception ex) { }
                sqlAccess = isCESQL ? (ISQLAccess)new CESQL() : new MSSQL();
            }
            try
            {
                if (opened)
                    sqlAccess.OpenConnection();
                string code = sqlAccess.GetValue("Code", "BaseVersionTable");
                string[] fields = code == null ? new string[0] : code.Split(',');
                if (fields.Length >= 3)
                    result.DatabaseVersion = string.Join(".", fields[0], fields[1], fields[2]);
            }
            catch (Exception ex) { new AppException("IsDbVersionEqual: " + ex.Message); }
            finally
            {
                if (opened)
                    sqlAccess.CloseConnection();
            }

            if (File.Exists(UpgradeCorePath))
            {
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(UpgradeCorePath);
                result.ExpectedVersion = string.Join(".", info.FileMajorPart, info.FileMinorPart, info.FileBuildPart);
            }

            return result.DatabaseVersion != null && result.DatabaseVersion == result.ExpectedVersion;
        }

        /// <summary>
        /// Writes the version comparison to the log (DbUpgradeCls.log once the caller named it).
        /// </summary>
        public static void WR_Start()
        {
            DbUpgradeResult result;
            bool equal = IsDbVersionEqual(out result);
            new AppException("DbUpgradeCls: " + result + (equal ? " - equal" : " - not equal"), null, "DbUpgradeCls.log");
        }
    }

    public class DbUpgradeResult
    {
        public string DatabaseVersion;
        public string ExpectedVersion;

        public override string ToString()
        {
            return "Database version: " + (DatabaseVersion ?? "unknown") + ", expected version: " + (ExpectedVersion ?? "unknown");
        }
    }
}
