// Stand-in for System.Data.SqlServerCe.SqlCeCommand, SqlCeParameterCollection and SqlCeDataAdapter:
// the SQL runs on SQLite. SQL Server Compact's catalog views INFORMATION_SCHEMA.TABLES and
// INFORMATION_SCHEMA.COLUMNS (TABLE_NAME, COLUMN_NAME) are read from SQLite's own catalog.
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : IDisposable
    {
        private const string Tables = "(SELECT name AS TABLE_NAME FROM sqlite_master WHERE type = 'table')";
        private const string Columns = "(SELECT m.name AS TABLE_NAME, c.name AS COLUMN_NAME FROM sqlite_master m, pragma_table_info(m.name) c WHERE m.type = 'table')";

        internal readonly SqliteCommand Inner;
        private SqlCeTransaction transaction;

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            Inner = new SqliteCommand(connection.Inner);
            CommandText = commandText;
            Parameters = new SqlCeParameterCollection(Inner);
        }

        public string CommandText
        {
            // Gives back the SQL after the catalog rewrite, not the text that was set, unlike SQL
            // Server Compact, which returns the text as set.
            get { return Inner.CommandText; }
            set
            {
                string sql = Regex.Replace(value ?? string.Empty, @"INFORMATION_SCHEMA\.TABLES", Tables, RegexOptions.IgnoreCase);
                Inner.CommandText = Regex.Replace(sql, @"INFORMATION_SCHEMA\.COLUMNS", Columns, RegexOptions.IgnoreCase);
            }
        }

        public SqlCeTransaction Transaction
        {
            get { return transaction; }
            set
            {
                transaction = value;
                Inner.Transaction = value == null ? null : value.Inner;
            }
        }

        public SqlCeParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            return Inner.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            return Inner.ExecuteScalar();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public sealed class SqlCeParameterCollection
    {
        private readonly SqliteCommand command;

        internal SqlCeParameterCollection(SqliteCommand command)
        {
            this.command = command;
        }

        public int Count
        {
            get { return command.Parameters.Count; }
        }

        public void AddWithValue(string parameterName, object value)
        {
            command.Parameters.AddWithValue(parameterName, value ?? DBNull.Value);
        }
    }

    public sealed class SqlCeDataAdapter : IDisposable
    {
        public SqlCeCommand SelectCommand { get; set; }

        public int Fill(DataSet dataSet)
        {
            using (var adapter = new SqliteDataAdapter(SelectCommand.Inner))
                return adapter.Fill(dataSet);
        }

        public void Dispose()
        {
        }
    }
}
