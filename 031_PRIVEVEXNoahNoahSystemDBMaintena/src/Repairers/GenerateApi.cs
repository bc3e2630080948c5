using System;
using System.Collections.Generic;
using System.Data;

namespace PRIVEVEX.Noah.NoahSystemDBMaintenance.Repairers
{
    /// <summary>
    /// BaseGenerateTable holds, for each table, the last ID that was handed out (TableName,
    /// LastID); it must not lie below the highest ID in that table.
    /// </summary>
    public static class GenerateApi
    {
        /// <summary>
        /// Raises each LastID that lies below its table's highest ID; a table that cannot be read
        /// goes to the errors.
        /// </summary>
        public static void RepairGenerateTableConsistency(ISQLAccess sqlAccess, List<string> errors)
        {
            DataSet set = sqlAccess.ExecuteSqlCeAdapter("SELECT TableName, LastID FROM BaseGenerateTable");
            if (set == null)
            {
                errors.Add("Generate table: BaseGenerateTable could not be read");
                return;
            }

            foreach (DataRow row in set.Tables[0].Rows)
            {
                string table = row["TableName"].ToString();
                int lastID = Helper.GetDataAsNullableInt(row["LastID"], 0).Value;
                object max = sqlAccess.ExecuteScalar("SELECT MAX(ID) FROM [" + table + "]");
                if (max == null)
                {
                    errors.Add("Generate table: table " + table + " could not be read");
                    continue;
                }
                if (max == DBNull.Value || Convert.ToInt32(max) <= lastID)
                    continue;

                if (sqlAccess.ExecuteNonQuery("UPDATE BaseGenerateTable SET LastID = @p0 WHERE TableName = @p1", Convert.ToInt32(max), table) < 0)
                    errors.Add("Generate table: LastID of " + table + " could not be set");
                else
                    new AppException("Generate table: LastID of " + table + " set from " + lastID + " to " + max);
            }
        }
    }
}
