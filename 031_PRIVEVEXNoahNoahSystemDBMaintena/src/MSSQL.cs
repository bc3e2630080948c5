/*
 * Runs SQL statements against a SQL Server database whose encrypted connection string and database
 * name come from the core database settings section. OpenConnection loads those settings once,
 * decrypts the connection string with CryptoWiz and opens the Connection field, which every
 * Execute method needs. Before any statement runs, PutInDatabaseAndOwner qualifies table names
 * with the configured database and the dbo owner. ExecuteNonQuery rethrows failures, while
 * ExecuteScalar and ExecuteSqlCeAdapter return null instead.
 */
using CommonUtil;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.IO;

namespace PRIVEVEX.Noah.NoahSystemDBMaintenance
{
    public class MSSQL : ISQLAccess
    {
        private SqlConnection Connection = null;
        private string DatabaseCoreSettingsPath = string.Empty;
        /// <summary>
        /// Set only after all required keys were read; it makes GetDatbaseCoreSettings run its body
        /// once and gates CloseConnection.
        /// </summary>
        private bool SettingsRead = false;
        private string DatabaseName = string.Empty;
        private string ConnectionString = string.Empty;
        /// <summary>
        /// Command timeout in seconds, applied to every command; it becomes 120 once the settings
        /// are read.
        /// </summary>
        private int CommandTimeoutStd = 60;

        public void OpenConnection()
        {
            GetDatbaseCoreSettings();

            try
            {
                // The decrypted text is stored back into the same field that held the encrypted
                // value.
                this.ConnectionString = CryptoWiz.Decrypt(this.ConnectionString);
            }
            catch (Exception ex) { throw new AppException(ex.Message); }

            try
            { 
                this.Connection = new SqlConnection(this.ConnectionString);
                this.Connection.Open();
            }
            catch (Exception exc)
            {
                throw new Exception(exc.Message);
            }

        }

        public void CloseConnection()
        {
            if (SettingsRead)
                this.Connection.Close();                
        }

        /// <summary>
        /// loads from ConfigurationManager NoahSettings
        /// </summary>
        private NameValueCollection GetNameValueCollectionSection(string sSection, string sfilePath)
        {
            // Reads the named section from the running application's configuration through
            // ConfigurationManager.
            return (NameValueCollection)ConfigurationManager.GetSection(sSection);
        }

        /// <summary>
        /// A missing key throws AppException, so the default value is not returned to the caller.
        /// </summary>
        private string GetValue(NameValueCollection section, string key, string defaultvalue, bool log)
        {
            string item = section[key];
            if (item == null)
            {
                item = defaultvalue;
                throw new AppException("GetValue: item == null");

            }
            return item;
        }

        private void GetDatbaseCoreSettings()
        {
            if (SettingsRead)
                return;

            // The settings path is Config\NoahSettings.config below MainWindow.NoahDataPath; the
            // folder appears in the error message when reading fails.
            string FolderXml = System.IO.Path.Combine(PRIVEVEX.Noah.NoahSystemDBMaintenance.MainWindow.NoahDataPath, "Config");
            this.DatabaseCoreSettingsPath = System.IO.Path.Combine(FolderXml, "NoahSettings.config");
            try 
            { 
                NameValueCollection section = GetNameValueCollectionSection("Noah.Database.Core", this.DatabaseCoreSettingsPath);
                // The Type value is discarded; the call only requires the key to exist, since
                // GetValue throws otherwise.
                GetValue(section, "Type", "MSSQL", false);
                this.ConnectionString = GetValue(section, "ConnectionString", "", false);
                this.DatabaseName = GetValue(section, "DatabaseName", "", false);
                SettingsRead = true;
                this.CommandTimeoutStd = 120;
            }
            catch (Exception ex) { throw new AppException(FolderXml + " " + ex.Message); }
        }

        private string PutInDatabaseAndOwner(string sql)
        {
            // Rewrites three case-sensitive text patterns so that tables resolve in the configured
            // database. Example with DatabaseName D: "SELECT [Code] FROM [BaseVersionTable]"
            // becomes "SELECT [Code] FROM [D].dbo.[BaseVersionTable]". Statements without these
            // patterns, such as "UPDATE BaseVersionTable ...", pass through unchanged.
            string sSql = sql.Replace("FROM [", "FROM [" + DatabaseName + "].dbo.[").Replace("FROM RefWn", "FROM " + DatabaseName + ".dbo.RefWn").Replace("JOIN [RefWn", "JOIN [" + DatabaseName + "].dbo.[RefWn");
            return sSql;
        }

        public int ExecuteNonQuery(string sql, params object[] values)
        {
            SqlTransaction transaction = this.Connection.BeginTransaction();

            int iRes;
            try
            {
                string s = PutInDatabaseAndOwner(sql);
                SqlCommand command = new SqlCommand(s, this.Connection);
                command.Transaction = transaction;
                command.CommandTimeout =  this.CommandTimeoutStd;
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                iRes = command.ExecuteNonQuery();
                transaction.Commit();
            }
            catch (SqlException ex)
            {
                // Rolled back like any other failure, so the connection takes the next
                // transaction; rethrown after logging.
                if (transaction != null)
                    transaction.Rollback();
                new AppException("ExecuteNonQuery (SqlException): " + ex.Message + "\r\nSql: >>>" + sql + "<<<");
                throw ex;
            }
            catch (Exception ex)
            {                
                if (transaction != null)
                    transaction.Rollback();
                new AppException("ExecuteNonQuery: " + ex.Message + "\r\nSql: >>>" + sql + "<<<");
                // Other failures are also rolled back and rethrown, so unlike the CESQL version
                // this method does not return -1.
                throw ex;
            }
            return iRes;            
        }

        /// <summary>
        /// Runs without a transaction and returns the first column of the first row; any failure,
        /// including a missing connection, yields null.
        /// </summary>
        public object ExecuteScalar(string sql)
        {
            object a = null;
            try
            {
                string s = PutInDatabaseAndOwner(sql);
                SqlCommand command = new SqlCommand(s, this.Connection);
                command.CommandTimeout = this.CommandTimeoutStd;
                a = command.ExecuteScalar();
            }
            catch (Exception ex)
            {
                new AppException("ExecuteScalar: " + ex.Message + "\r\nSql: >>>" + sql + "<<<");
            }
            return a;
        }

        /// <summary>
        /// Fills a DataSet inside a transaction that is committed on success; on failure it rolls
        /// back and returns null.
        /// </summary>
        public DataSet ExecuteSqlCeAdapter(string sql)
        {
            DataSet set = null;
            SqlTransaction transaction = null;
            try
            {
                string s = PutInDatabaseAndOwner(sql);
                transaction = this.Connection.BeginTransaction();
                SqlCommand command = new SqlCommand(s, this.Connection);
                command.CommandTimeout = this.CommandTimeoutStd;
                command.Transaction = transaction;
                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = command;
                set = new DataSet();
                adapter.Fill(set);
                transaction.Commit();
            }
            catch (Exception ex)
            {
                if (transaction != null)
                    transaction.Rollback();
                new AppException("ExecuteSqlCeAdapter: " + ex.Message + "\r\nSql: >>>" + sql + "<<<");
            }
            return set;
        }

        public string GetValue(string column, string table)
        {
            object o = ExecuteScalar("SELECT [" + column + "] FROM [" + table + "]");
            // A DBNull cell becomes an empty string through ToString; no rows or a failed query
            // give null.
            return o == null ? null : o.ToString();
        }

        public List<string> GetTableColumns(string table)
        {
            List<string> columns = new List<string>();
            // INFORMATION_SCHEMA is prefixed with DatabaseName here because PutInDatabaseAndOwner
            // only rewrites FROM followed by a bracket or RefWn. Filtering by exact,
            // case-sensitive table name happens on the client.
            DataSet set = ExecuteSqlCeAdapter("SELECT TABLE_NAME, COLUMN_NAME FROM " + DatabaseName + ".INFORMATION_SCHEMA.COLUMNS");
            foreach (DataRow row in set.Tables[0].Rows)
            {
                if (row["TABLE_NAME"].ToString() == table)
                    columns.Add(row["COLUMN_NAME"].ToString());
            }
            return columns;
        }

    }
}
