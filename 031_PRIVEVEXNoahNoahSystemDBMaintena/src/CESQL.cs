using CommonUtil;
using System;
using System.Data;
using System.Data.SqlServerCe;

namespace PRIVEVEX.Noah.NoahSystemDBMaintenance
{
    /// <summary>
    /// SQL Server Compact implementation of ISQLAccess over a fixed .sdf file path.
    /// </summary>
    public class CESQL : ISQLAccess
    {
        private SqlCeConnection Connection = null;
        private static string ConnectionString = @"Data Source=C:\ProgramData\Noah.4\ClientData\Noah.Database.sdf;Persist Security Info=False;";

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
            // Setting Connection to null makes a second CloseConnection harmless.
            if (this.Connection != null)
            {
                this.Connection.Close();
                this.Connection = null;
            }            
        }

        /// <summary>
        /// Compact has no database or owner prefix, so the SQL is used unchanged.
        /// </summary>
        private string PutInDatabaseAndOwner(string sql)
        {
            return sql;
        }

        /// <summary>
        /// Returns -1 on any failure instead of throwing, after rolling back and logging.
        /// </summary>
        public int ExecuteNonQuery(string sql)
        {
            SqlCeTransaction transaction = null;

            int iRes = 0;
            try
            {
                string s = PutInDatabaseAndOwner(sql);
                transaction = this.Connection.BeginTransaction();                
                SqlCeCommand command = new SqlCeCommand(s, this.Connection);
                command.Transaction = transaction;
                iRes = command.ExecuteNonQuery();
                transaction.Commit();
            }
            catch (Exception ex)
            {
                if (transaction != null)
                    transaction.Rollback();
                new AppException("ExecuteNonQuery: " + ex.Message + "\r\nSql: >>>" + sql + "<<<");
                iRes = -1;
            }
            return iRes;            
        }

        /// <summary>
        /// Wrapped in a transaction like the other calls; a failure returns null.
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
        /// Returns null on failure, after rollback and logging.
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
        
    }
}
