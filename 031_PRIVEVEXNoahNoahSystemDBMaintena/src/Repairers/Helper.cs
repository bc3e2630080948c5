/*
 * Shared routines for the repairers. They convert database values to typed fields, write DateTime
 * and Guid values as SQL literals, make small string and byte checks, and read users, sessions and
 * actions through an ISQLAccess into the Models classes. Each repository method runs one query
 * through ExecuteSqlCeAdapter and returns null, not an empty list, when the result has no rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIVEVEX.Noah.NoahSystemDBMaintenance.Models;

namespace PRIVEVEX.Noah.NoahSystemDBMaintenance.Repairers
{
    /// <summary>
    /// common helper for Repairers 
    /// </summary>
    public static class Helper
    {
        #region Common Code for Repairers

        /// <summary>
        /// cut string if to long
        /// </summary>
        /// <param name="s"></param>
        /// <param name="maxLen"></param>
        /// <returns></returns>
        public static string Truncate(string s, int maxLen)
        {
            // A null s throws NullReferenceException. Example: Truncate("abcdef", 3) gives abc,
            // while strings up to maxLen come back as they are.
            if (s.Length > maxLen)
            {
                return s.Substring(0, maxLen);
            }
            else
            {
                return s;
            }
        }

        /// <summary>
        /// common test for datarows in first table of a dataset 
        /// </summary>
        /// <param name="dc"></param>
        /// <param name="columnName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool NameExist(DataRowCollection dc, string columnName, string value)
        {
            bool bRes = false;
            int i = 0;
            while (i < dc.Count)
            {
                // Compares with ordinal, case-sensitive Equals after ToString, so a DBNull cell
                // matches only an empty value.
                if (dc[i][columnName].ToString().Equals(value))
                {
                    bRes = true;
                    break;
                }
                i++;
            }
            return bRes;
        }        

        /// <summary>
        /// workaround for sqlCE tends to crash, when using the ANSI datetime representation 
        /// </summary>
        public static string SQL(DateTime dt)
        {
            // Produces a quoted yyyy-MM-dd HH:mm:ss.fff literal from fixed-width numeric fields,
            // independent of culture date formats. Example: 9 h 5 min 3 s and 7 ms appear as
            // 09:05:03.007.
            return "\'" + dt.Year.ToString("0000").Substring(0, 4) + "-" +
                         dt.Month.ToString("00").Substring(0, 2).Replace(" ", "0") + "-" +
                          dt.Day.ToString("00").Substring(0, 2).Replace(" ", "0") + " " +
                            dt.Hour.ToString("00").Substring(0, 2).Replace(" ", "0") + ":" +
                              dt.Minute.ToString("00").Substring(0, 2).Replace(" ","0") + ":" +
                               dt.Second.ToString("00").Substring(0, 2).Replace(" ", "0") + "." +
                                dt.Millisecond.ToString("000").Substring(0, 3) + "\'";
        }

        /// <summary>
        /// workaround for sqlCE tends to crash, when using the ANSI datetime representation 
        /// </summary>
        public static string SQL(DateTime? dt)
        {
            // Null becomes an unquoted NULL padded with spaces, so it can be concatenated straight
            // into a statement; other values are formatted as in the non-nullable overload.
            if(dt == null)
                return " NULL ";
            return "\'" + dt.Value.Year.ToString("0000").Substring(0, 4) + "-" +
                        dt.Value.Month.ToString("00").Substring(0, 2).Replace(" ", "0") + "-" +
                         dt.Value.Day.ToString("00").Substring(0, 2).Replace(" ", "0") + " " +
                           dt.Value.Hour.ToString("00").Substring(0, 2).Replace(" ", "0") + ":" +
                             dt.Value.Minute.ToString("00").Substring(0, 2).Replace(" ","0") + ":" +
                               dt.Value.Second.ToString("00").Substring(0, 2).Replace(" ", "0") + "." +
                                dt.Value.Millisecond.ToString("000").Substring(0, 3) + "\'";
        }

        public static string SQL(Guid guid)
        {
            // Guid's default string form, 32 hex digits with hyphens, wrapped in single quotes.
            return "\'" + guid + "\'";
        }

        public static string SQL(Guid? guid)
        {
            if(guid == null)
                return " NULL ";

            return "\'" + guid + "\'";
        }

        /// <summary>
        /// Lower bound of the SQL Server datetime type.
        /// </summary>
        public static readonly DateTime MinSqlDate = new DateTime(1753, 1, 1);
        /// <summary>
        /// One millisecond before midnight at the start of the last day of year 9999.
        /// </summary>
        public static readonly DateTime MaxSqlDate = new DateTime(9999, 12, 31).AddMilliseconds(-1);

        #endregion

        #region Specific Code for HeaderInfoRepairer
        public static bool? GetPatientNumbering(byte[] data)
        {
            // Keeps the low four bits of data[1] and sets bit 0x20, so only a low nibble of 0
            // gives false and 1 gives true; any other nibble gives null. Example: data[1] = 0x31
            // gives 0x21, which is true. data needs at least two bytes.
            byte tmp = (byte)(0x20 | (data[1] & 0x0F));
            return
                tmp == 0x20 ? false :
                tmp == 0x21 ? true :
                    (bool?) null;
        }
        #endregion

        #region Specific Code for ColorTableRepairer
        public static bool IsHexadecimalNo(string hex)
        {
            // Accepts plain hex digits with optional surrounding whitespace, such as 1A, or
            // FFFFFFFF, which parses to -1. A # or 0x prefix, or more than eight significant
            // digits, gives false.
            return int.TryParse(hex, System.Globalization.NumberStyles.HexNumber, new System.Globalization.CultureInfo("ru-RU"), out _);
        }
        #endregion
        #region Specific Code for ColorTableRepairer
        public static bool IsValidColor(string s)
        {
            // Only the first character is checked, so #zz passes; null or empty fails.
            if (!string.IsNullOrEmpty(s) && s.Substring(0,1) == "#")
            {
                return true;
            }
            else return false;
        }
        #endregion


        #region GetDataTypes

        static public int? GetDataAsNullableInt(object o, int? defaultValue = null)
        {
            // DBNull gives defaultValue. Anything else goes through Convert.ToInt32, so a null
            // reference yields 0 and a non-numeric string throws.
            return o == DBNull.Value ? defaultValue ?? null : (int?)GetDataAsInt(o);
        }

        static public int GetDataAsInt(object o)
        {
            return Convert.ToInt32(o);
        }


        static public byte[] GetDataAsByteArray(object o)
        {
            // Direct cast: DBNull or any value that is not a byte array throws
            // InvalidCastException.
            return (byte[])o;
        }


        static public string GetDataAsString(object o, string defaultValue = null)
        {
            // A null reference, unlike DBNull, throws NullReferenceException.
            return o == DBNull.Value ? defaultValue ?? null : o.ToString();
        }


        static public DateTime? GetDataAsNullableDateTime(object o, DateTime? defaultValue = null)
        {
            // Unboxes the value, so it must already be a DateTime; a date stored as text throws
            // InvalidCastException.
            return o == DBNull.Value ? defaultValue ?? null : (DateTime?)GetDataAsDateTime(o, default(DateTime));
        }


        static public DateTime GetDataAsDateTime(object o, DateTime defaultValue)
        {
            return (DateTime)(o == DBNull.Value ? defaultValue : o);
        }


        static public Guid? GetDataAsNullableGuid(object o, Guid? defaultValue = null)
        {
            // The same rule applies to Guid: the value must be a boxed Guid, not its string form.
            return o == DBNull.Value ? defaultValue ?? null : (Guid?)GetDataAsGuid(o, Guid.Empty);
        }


        static public Guid GetDataAsGuid(object o, Guid defaultValue)
        {
            return o == DBNull.Value ? defaultValue : (Guid)o;
        }
        #endregion
        

        #region Repository code
        public static List<Models.User> GetAllUsers(ISQLAccess sqlAccess)
        {
            List<Models.User> list = new List<Models.User>();

            string sqlUser = @"SELECT ID, CreateDate, Initials, UserGuid FROM BaseUserTable";

            DataSet DS = sqlAccess.ExecuteSqlCeAdapter(sqlUser);

            int tmpcount = DS.Tables[0].Rows.Count;
            
            // An empty table returns null, so callers must test for null before iterating.
            if (tmpcount == 0)
            {
                return null;
            }
            
            foreach (DataRow dr in DS.Tables[0].Rows)
            {
                Models.User User = new Models.User();

                User.ID = Convert.ToInt32(dr["ID"]);
                // A NULL CreateDate or UserGuid stays null; new Guid throws on an empty or
                // malformed UserGuid.
                User.CreateDate = dr["CreateDate"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(dr["CreateDate"]);
                User.Initials = Convert.ToString(dr["Initials"]);
                User.UserGuid = dr["UserGuid"] == DBNull.Value ? (Guid?)null : new Guid(Convert.ToString(dr["UserGuid"]));
                
                list.Add(User);
            }

            return list;
        }

        public static List<Session> GetSessions(ISQLAccess sqlAccess ,int skip, int take)
        {
            List<Session> sessionList = new List<Session>();

            string sqlSession = @"SELECT ID, PatientID, CreateDate FROM BaseSessionTable;";

            DataSet DS = sqlAccess.ExecuteSqlCeAdapter(sqlSession);

            int tmpcount = DS.Tables[0].Rows.Count;
            if (tmpcount == 0)
            {
                return null;
            }

            foreach (DataRow dr in DS.Tables[0].Rows)
            {
                Session session = new Session();

                session.ID = Convert.ToInt32(dr["ID"]);
                // A NULL CreateDate throws InvalidCastException here, and nothing in this method
                // catches it.
                session.CreateDate = Convert.ToDateTime(dr["CreateDate"]);

                sessionList.Add(session);
            }
            return sessionList;
        }

        public static List<Models.Action> GetActions(ISQLAccess sqlAccess, int sessionID, int skip, int take)
        {
            List<Models.Action> actionList = new List<Models.Action>();

            // sessionID is an int, so concatenating it keeps the statement well formed. ID, both
            // dates, UserID and both GUIDs must be non-NULL, or the conversions below throw.
            string sqlAction = @"SELECT ID, CreateDate, LastModifiedDate, UserID, UserGUID, ActionGroup, ActionGroupGUID FROM BaseActionTable WHERE SessionID = " + sessionID + ";";
            
            DataSet DS = sqlAccess.ExecuteSqlCeAdapter(sqlAction);

            int tmpcount = DS.Tables[0].Rows.Count;
            
            if (tmpcount == 0)
            {
                return null;
            }

            foreach (DataRow dr in DS.Tables[0].Rows)
            {
                Models.Action action = new Models.Action();

                action.ID = Convert.ToInt32(dr["ID"]);
                action.CreateDate = Convert.ToDateTime(dr["CreateDate"]);
                action.LastModifiedDate = Convert.ToDateTime(dr["LastModifiedDate"]);
                action.UserID = Convert.ToInt32(dr["UserID"]);
                // The GUID columns are read through their string form, so both a uniqueidentifier
                // value and its text work; an empty string throws FormatException.
                action.UserGUID = new Guid(Convert.ToString(dr["UserGUID"]));
                action.ActionGroup = Convert.ToDateTime(dr["ActionGroup"]);
                action.ActionGroupGUID = new Guid(Convert.ToString(dr["ActionGroupGUID"]));

                actionList.Add(action);
            }
            return actionList;
        }
        #endregion

    }
}
