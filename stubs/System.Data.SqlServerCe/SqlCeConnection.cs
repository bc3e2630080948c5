// Stand-in for System.Data.SqlServerCe.SqlCeConnection: opens the file named by "Data Source" as a
// SQLite database (Mono.Data.Sqlite). Like SQL Server Compact it does not create a missing file.
// SQL Server Compact's NEWID() and GETDATE() are supplied as SQLite functions.
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;
        private readonly string dataSource;

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            object source;
            // Only Data Source is read; other keys such as Password are ignored, unlike in SQL
            // Server Compact.
            dataSource = builder.TryGetValue("Data Source", out source) ? source.ToString() : string.Empty;
            Inner = new SqliteConnection("Data Source=" + dataSource + ";Version=3;BinaryGUID=False");
        }

        public string ConnectionString { get; private set; }

        public ConnectionState State
        {
            get { return Inner.State; }
        }

        public void Open()
        {
            // Throws FileNotFoundException here; SQL Server Compact throws SqlCeException.
            if (!File.Exists(dataSource))
                throw new FileNotFoundException("The database file cannot be found.", dataSource);
            SqlCeFunctions.Register();
            Inner.Open();
        }

        public void Close()
        {
            Inner.Close();
        }

        public SqlCeTransaction BeginTransaction()
        {
            return new SqlCeTransaction(Inner.BeginTransaction());
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public sealed class SqlCeTransaction : IDisposable
    {
        internal readonly SqliteTransaction Inner;

        internal SqlCeTransaction(SqliteTransaction inner)
        {
            Inner = inner;
        }

        public void Commit()
        {
            Inner.Commit();
        }

        public void Rollback()
        {
            Inner.Rollback();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    [SqliteFunction(Name = "NEWID", Arguments = 0, FuncType = FunctionType.Scalar)]
    internal sealed class NewIdFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            // Text here; SQL Server Compact's NEWID() returns a uniqueidentifier.
            return Guid.NewGuid().ToString();
        }
    }

    [SqliteFunction(Name = "GETDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
    internal sealed class GetDateFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            // Local time as text here; SQL Server Compact's GETDATE() returns a datetime.
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }
    }

    internal static class SqlCeFunctions
    {
        private static bool registered;

        internal static void Register()
        {
            lock (typeof(SqlCeFunctions))
            {
                if (registered)
                    return;
                SqliteFunction.RegisterFunction(typeof(NewIdFunction));
                SqliteFunction.RegisterFunction(typeof(GetDateFunction));
                registered = true;
            }
        }
    }
}
