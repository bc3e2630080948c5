using System;
using System.Collections.Generic;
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
        /// Returns the count of rows affected by the statement. The values bind to @p0, @p1, ...
        /// </summary>
        int ExecuteNonQuery( string nonQuery, params object[] values );
        Object ExecuteScalar( string sql );
        DataSet ExecuteSqlCeAdapter( string sql );
        /// <summary>
        /// The value of the column in the table's first row, as text.
        /// </summary>
        string GetValue( string column, string table );
        List<string> GetTableColumns( string table );

    }
}
