using System;
using System.Collections.Generic;
using System.Data;

namespace PRIVEVEX.Noah.NoahSystemDBMaintenance.Repairers
{
    /// <summary>
    /// The colours of the Category table are "#" and a hexadecimal number.
    /// </summary>
    public static class ColorTable
    {
        /// <summary>
        /// A hexadecimal colour without its "#" gets it; any other invalid colour goes to the
        /// errors.
        /// </summary>
        public static void RepairColorTableConsistency(ISQLAccess sqlAccess, List<string> actions, List<string> errors)
        {
            DataSet set = sqlAccess.ExecuteSqlCeAdapter("SELECT id, Color FROM Category");
            if (set == null)
            {
                errors.Add("Color table: the categories could not be read");
                return;
            }

            foreach (DataRow row in set.Tables[0].Rows)
            {
                int id = Convert.ToInt32(row["id"]);
                string color = Helper.GetDataAsString(row["Color"], "");
                if (Helper.IsValidColor(color) && Helper.IsHexadecimalNo(color.Substring(1)))
                    continue;

                if (!Helper.IsValidColor(color) && Helper.IsHexadecimalNo(color)
                    && sqlAccess.ExecuteNonQuery("UPDATE Category SET Color = @p0 WHERE id = @p1", "#" + color, id) >= 0)
                    actions.Add("Category " + id + ": colour " + color + " set to #" + color);
                else
                    errors.Add("Category " + id + ": colour '" + color + "' is not valid");
            }
        }
    }
}
