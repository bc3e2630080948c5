/*
 * Runs SQL statements against a SQL Server Compact database file whose path comes from the
 * SdfFilePath user setting. OpenConnection must be called before the Execute methods, which all
 * use the single Connection field. TableExist is the only member that opens and closes a
 * connection on its own. Each statement runs in its own transaction, committed on success and
 * rolled back on failure. Failures come back as return values, -1 or null, rather than as
 * exceptions. GetValue and GetTableColumns are built on ExecuteScalar and ExecuteSqlCeAdapter.
 */
using CommonUtil;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;

namespace PRIVEVEX.Noah.NoahSystemDBMaintenance
{
    /// <summary>
    /// SQL Server Compact implementation of ISQLAccess over the .sdf file that the SdfFilePath setting names.
    /// </summary>
    public class CESQL : ISQLAccess
    {
        /// <summary>
        /// Null until OpenConnection succeeds and again after CloseConnection; the Execute methods
        /// expect it to be open.
        /// </summary>
        private SqlCeConnection Connection = null;
        /// <summary>
        /// Rebuilt on every read, so a changed SdfFilePath setting takes effect at the next
        /// OpenConnection.
        /// </summary>
        private static string ConnectionString => @"Data Source=" + Properties.Settings.Default.SdfFilePath + ";Persist Security Info=False;";

        public void OpenConnection()
        {
            try
            {
                this.Connection = new SqlCeConnection(ConnectionString);
                this.Connection.Open();
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        public void CloseConnection()
        {
            if (this.Connection != null)
            {
                this.Connection.Close();
                this.Connection = null;
            }            
        }

        /// <summary>
        /// Returns the statement unchanged; no database or owner prefix is added for a Compact
        /// file.
        /// </summary>
        private string PutInDatabaseAndOwner(string sql)
        {
            return sql;
        }

        public int ExecuteNonQuery(string sql, params object[] values)
        {
            SqlCeTransaction transaction = null;

            int iRes = 0;
            try
            {
                string s = PutInDatabaseAndOwner(sql);
                transaction = this.Connection.BeginTransaction();                
                SqlCeCommand command = new SqlCeCommand(s, this.Connection);
                command.Transaction = transaction;
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                iRes = command.ExecuteNonQuery();
                transaction.Commit();
            }
            catch (Exception ex)
            {
                if (transaction != null)
                    transaction.Rollback();
                // The AppException is only constructed, not thrown, so the caller sees -1 instead
                // of an exception.
                new AppException("ExecuteNonQuery: " + ex.Message + "\r\nSql: >>>" + sql + "<<<");
                iRes = -1;
            }
            return iRes;            
        }

        /// <summary>
        /// Returns the first column of the first row, or null when there are no rows or the
        /// statement fails.
        /// </summary>
        public object ExecuteScalar(string sql)
        {
            object a = null;
            SqlCeTransaction transaction = null;
            try
            {
                string s = PutInDatabaseAndOwner(sql);
                transaction = this.Connection.BeginTransaction();                
                SqlCeCommand command = new SqlCeCommand(s, this.Connection);
                command.Transaction = transaction;
                a = command.ExecuteScalar();
                transaction.Commit();
            }
            catch (Exception ex)
            {
                if (transaction != null)
                    transaction.Rollback();
                new AppException("ExecuteScalar: " + ex.Message + "\r\nSql: >>>" + sql + "<<<");
            }
            return a;
        }

        /// <summary>
        /// Fills a new DataSet with the statement's results. On failure it returns null, and
        /// callers that then read Tables[0] throw NullReferenceException.
        /// </summary>
        public DataSet ExecuteSqlCeAdapter(string sql)
        {
            DataSet set = null;
            SqlCeTransaction transaction = null;
            try
            {
                string s = PutInDatabaseAndOwner(sql);
                transaction = this.Connection.BeginTransaction();
                SqlCeCommand command = new SqlCeCommand(s, this.Connection);
                command.Transaction = transaction;
                SqlCeDataAdapter adapter = new SqlCeDataAdapter();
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

        /// <summary>
        /// Opens its own connection when none is open, so it also works on a new instance.
        /// </summary>
        public bool TableExist(string table)
        {
            // True when this call opened the connection, so the finally block closes only a
            // connection it owns and leaves a caller's open connection alone.
            bool opened = this.Connection == null;
            if (opened)
                OpenConnection();
            try
            {
                DataSet set = ExecuteSqlCeAdapter("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES");
                // Exact, case-sensitive match on TABLE_NAME.
                return Repairers.Helper.NameExist(set.Tables[0].Rows, "TABLE_NAME", table);
            }
            finally
            {
                if (opened)
                    CloseConnection();
            }
        }

        public string GetValue(string column, string table)
        {
            object o = ExecuteScalar("SELECT [" + column + "] FROM [" + table + "]");
            // A DBNull cell becomes an empty string through ToString, while no rows or a failed
            // query give null.
            return o == null ? null : o.ToString();
        }

        public List<string> GetTableColumns(string table)
        {
            List<string> columns = new List<string>();
            // Columns of all tables are fetched and then filtered here by exact, case-sensitive
            // table name; an unknown table yields an empty list.
            DataSet set = ExecuteSqlCeAdapter("SELECT TABLE_NAME, COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS");
            foreach (DataRow row in set.Tables[0].Rows)
            {
                if (row["TABLE_NAME"].ToString() == table)
                    columns.Add(row["COLUMN_NAME"].ToString());
            }
            return columns;
        }
    }
}
