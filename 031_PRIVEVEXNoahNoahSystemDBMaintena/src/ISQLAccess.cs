using System;
using System.Data.SqlServerCe;
using System.Data;


namespace PRIVEVEX.Noah.NoahSystemDBMaintenance
{
    /// <summary>
    /// Contract for running SQL against the local compact database; callers open the connection
    /// before use.
    /// </summary>
    public interface ISQLAccess
    {
        void OpenConnection();
        void CloseConnection();
        /// <summary>
        /// Returns the count of rows affected by the statement.
        /// </summary>
        int ExecuteNonQuery( string nonQuery );
        Object ExecuteScalar( string sql );
        DataSet ExecuteSqlCeAdapter( string sql );

    }
}
