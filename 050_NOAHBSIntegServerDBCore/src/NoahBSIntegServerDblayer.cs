/*
 * Stores and reads the rows of a SQL Server Compact table named INBOX, using a connection string
 * that is taken from the settings file when an instance is created. PutINBOXData adds a row with
 * its trigger flag false. GetINBOXData and IsResolveNeeded see only rows whose flag is still
 * false, through the Select helper, which binds @flag on every query. UpdateTriggerFlagIFInbox
 * sets the flag of one row, which moves that row out of that set or back into it. Each method
 * opens and disposes its own connection, so no connection lives between calls.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Text;

namespace NOAHBSIntegServerDBCore
{
    /// <summary>
    /// The inbox of the business-system integration: data received from business systems waits
    /// in table INBOX (ID, USERID, STATUS, RECEIVED, TRIGGERFLAG, IMPORTTYPE, DATA) until it has
    /// been resolved against the Noah patients, which sets its trigger flag. The database is
    /// named by DatabaseConnectionString of the settings file.
    /// </summary>
    public class NoahBSIntegServerDblayer
    {
        /// <summary>
        /// Read once, in the constructor, so later edits to the settings file are not seen by this
        /// instance.
        /// </summary>
        private readonly string connectionString;

        public NoahBSIntegServerDblayer()
        {
            ConfigurationSettings settings = new ConfigurationSettings();
            // Without a settings file this only logs a warning, and DatabaseConnectionString stays
            // null.
            settings.getConfigSettings();
            connectionString = settings.DatabaseConnectionString;
        }

        /// <summary>
        /// Stores one received entry and returns its inbox id.
        /// </summary>
        public int PutINBOXData(string userId, int status, string importType, byte[] data)
        {
            using (SqlCeConnection connection = new SqlCeConnection(connectionString))
            {
                connection.Open();
                // The insert and the read of the new id share one transaction. If either one
                // throws, the transaction is disposed without Commit and nothing is stored.
                using (SqlCeTransaction transaction = connection.BeginTransaction())
                {
                    using (SqlCeCommand insert = new SqlCeCommand("INSERT INTO INBOX (USERID, STATUS, RECEIVED, TRIGGERFLAG, IMPORTTYPE, DATA) VALUES (@userId, @status, @received, @flag, @importType, @data)", connection))
                    {
                        insert.Transaction = transaction;
                        insert.Parameters.AddWithValue("@userId", userId);
                        insert.Parameters.AddWithValue("@status", status);
                        // RECEIVED holds the local time of this machine, not UTC.
                        insert.Parameters.AddWithValue("@received", DateTime.Now);
                        // New rows start unresolved, so GetINBOXData and IsResolveNeeded pick them
                        // up.
                        insert.Parameters.AddWithValue("@flag", false);
                        insert.Parameters.AddWithValue("@importType", importType);
                        insert.Parameters.AddWithValue("@data", data);
                        insert.ExecuteNonQuery();
                    }
                    int id;
                    // The returned id is read as the highest ID in the table, inside the same
                    // transaction as the insert.
                    using (SqlCeCommand select = new SqlCeCommand("SELECT MAX(ID) FROM INBOX", connection))
                    {
                        select.Transaction = transaction;
                        id = Convert.ToInt32(select.ExecuteScalar());
                    }
                    transaction.Commit();
                    LogUtility.logVERBOSE("PutINBOXData: inbox id " + id + " from " + userId);
                    return id;
                }
            }
        }

        /// <summary>
        /// The entries not resolved yet, oldest first, their data as text; userName is the
        /// reader's name for the log.
        /// </summary>
        public void GetINBOXData(string userName, out string[] userIds, out int[] status, out DateTime[] received,
            out bool[] triggerFlags, out string[] importTypes, out int[] ids, out string[] data)
        {
            LogUtility.logVERBOSE("GetINBOXData: read by " + userName);
            // Passing false binds @flag to false, so only unresolved rows come back, and ORDER BY
            // ID returns them in arrival order.
            DataTable table = Select("SELECT ID, USERID, STATUS, RECEIVED, TRIGGERFLAG, IMPORTTYPE, DATA FROM INBOX WHERE TRIGGERFLAG = @flag ORDER BY ID", false);
            // The out arrays are parallel: index i of each array describes the same row. When no
            // row is found, all of them are empty arrays, not null.
            int count = table.Rows.Count;
            userIds = new string[count];
            status = new int[count];
            received = new DateTime[count];
            triggerFlags = new bool[count];
            importTypes = new string[count];
            ids = new int[count];
            data = new string[count];
            for (int i = 0; i < count; i++)
            {
                DataRow row = table.Rows[i];
                ids[i] = Convert.ToInt32(row["ID"]);
                userIds[i] = row["USERID"] as string;
                status[i] = Convert.ToInt32(row["STATUS"]);
                received[i] = Convert.ToDateTime(row["RECEIVED"]);
                triggerFlags[i] = Convert.ToBoolean(row["TRIGGERFLAG"]);
                importTypes[i] = row["IMPORTTYPE"] as string;
                // DATA is decoded as UTF-8 text. A NULL column arrives as DBNull, not byte[], and
                // gives null.
                data[i] = row["DATA"] is byte[] ? Encoding.UTF8.GetString((byte[])row["DATA"]) : null;
            }
        }

        /// <summary>
        /// True while an entry waits to be resolved.
        /// </summary>
        public bool IsResolveNeeded()
        {
            // Loads every unresolved ID only to count them; one such row is enough to return true.
            return Select("SELECT ID FROM INBOX WHERE TRIGGERFLAG = @flag", false).Rows.Count > 0;
        }

        /// <summary>
        /// Sets the flag of the row with that ID: true takes it out of GetINBOXData's results and
        /// false queues it again. An ID that matches no row changes nothing and raises no error.
        /// </summary>
        public void UpdateTriggerFlagIFInbox(int inboxId, bool flag)
        {
            using (SqlCeConnection connection = new SqlCeConnection(connectionString))
            {
                connection.Open();
                using (SqlCeCommand update = new SqlCeCommand("UPDATE INBOX SET TRIGGERFLAG = @flag WHERE ID = @id", connection))
                {
                    update.Parameters.AddWithValue("@flag", flag);
                    update.Parameters.AddWithValue("@id", inboxId);
                    update.ExecuteNonQuery();
                }
            }
        }

        private DataTable Select(string sql, bool flag)
        {
            using (SqlCeConnection connection = new SqlCeConnection(connectionString))
            {
                connection.Open();
                using (SqlCeCommand command = new SqlCeCommand(sql, connection))
                using (SqlCeDataAdapter adapter = new SqlCeDataAdapter { SelectCommand = command })
                {
                    command.Parameters.AddWithValue("@flag", flag);
                    DataSet dataSet = new DataSet();
                    adapter.Fill(dataSet);
                    return dataSet.Tables[0];
                }
            }
        }
    }
}
