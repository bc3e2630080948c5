using System;

using NoahDataObjects;
using Privevex.Noah.Public.Model;

namespace CoreUtil
{
  //=== public class SQLUtility
  public class SQLUtilityCE
  {
    //=== static constructor
    static SQLUtilityCE()
    {
    }


    //=== property MinSqlDate
    // Tag: SqlDateLimit
    public readonly static DateTime MinSqlDate = new DateTime(1753, 1, 1);


    //=== property MaxSqlDate
    // Tag: SqlDateLimit
    public readonly static DateTime MaxSqlDate = new DateTime(9999, 12, 31).AddMilliseconds(-1);


    #region Get Data values methods
    //=== method GetDataAsGuid()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static Guid GetDataAsGuid(object o)
    {
      // Null and DBNull give Guid.Empty; text is parsed.
      if (o == null || o is DBNull)
        return Guid.Empty;
      if (o is Guid)
        return (Guid)o;
      return new Guid(o.ToString());
    }

    //=== method GetDataAsByteArray()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static byte[] GetDataAsByteArray(object o)
    {
      // Null and DBNull give null.
      return o as byte[];
    }

    //=== method GetAppDataType()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static AppType GetAppDataType(object o)
    {
      return (AppType)GetDataAsInt(o);
    }

    //=== method GetDataAsString()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string GetDataAsString(object o)
    {
      // Null and DBNull give null.
      return GetDataAsString(o, null);
    }

    //=== method GetDataAsGUID()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static Guid GetDataAsGUID(object o)
    {
      // The same result as GetDataAsGuid.
      return GetDataAsGuid(o);
    }

    //=== method GetDataAsNullableGUID()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static Guid? GetDataAsNullableGUID(object o)
    {
      // Null and DBNull give null, meaning no Guid.
      if (o == null || o is DBNull)
        return null;
      return GetDataAsGuid(o);
    }

    //=== static method GetDataAsString
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string GetDataAsString(object o, string df)
    {
      // Null and DBNull give df.
      if (o == null || o is DBNull)
        return df;
      return o.ToString();
    }

    //=== static method GetDataAsInt
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static int GetDataAsInt(object o, int defaultValue)
    {
      // Null and DBNull give defaultValue.
      if (o == null || o is DBNull)
        return defaultValue;
      return Convert.ToInt32(o);
    }


    //=== static method GetDataAsInt
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static int GetDataAsInt(object o)
    {
      // Null and DBNull give 0.
      return GetDataAsInt(o, 0);
    }

    //=== method GetDataAsShort()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static short GetDataAsShort(object o, short defaultValue)
    {
      // Null and DBNull give defaultValue.
      if (o == null || o is DBNull)
        return defaultValue;
      return Convert.ToInt16(o);
    }

    //=== method GetDataAsShort()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static short GetDataAsShort(object o)
    {
      // Null and DBNull give 0.
      return GetDataAsShort(o, 0);
    }

    //=== static method GetDataAsDateTime
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static DateTime GetDataAsDateTime(object o, DateTime defaultValue)
    {
      // Null and DBNull give defaultValue.
      if (o == null || o is DBNull)
        return defaultValue;
      return Convert.ToDateTime(o);
    }


    //=== static method GetDataAsDateTime
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static DateTime GetDataAsDateTime(object o)
    {
      // Null and DBNull give DateTime.MinValue, which is earlier than MinSqlDate.
      return GetDataAsDateTime(o, DateTime.MinValue);
    }

    //=== method GetDataAsBoolean()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool GetDataAsBoolean(object o)
    {
      // Null and DBNull give false.
      if (o == null || o is DBNull)
        return false;
      return Convert.ToBoolean(o);
    }
    #endregion Get DataBase Data values methods


    #region Set Data values methods
    //=== method GetSQLData()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static object GetSQLData(byte[] bs)
    {
      // Null is stored as DBNull.
      if (bs == null)
        return DBNull.Value;
      return bs;
    }


    //=== method GetSQLData()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static object GetSQLData(string s)
    {
      // Null is stored as DBNull.
      if (s == null)
        return DBNull.Value;
      return s;
    }

    //=== method GetSQLData()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static object GetSQLData(DateTime dt)
    {
      // A date outside the supported range is stored as DBNull. The range is MinSqlDate,
      // 1753-01-01 00:00:00.000, to MaxSqlDate. MaxSqlDate is 9999-12-31 00:00 minus 1 ms, which
      // gives 9999-12-30 23:59:59.999, not the end of 31 December.
      if (dt < MinSqlDate || dt > MaxSqlDate)
        return DBNull.Value;
      return dt;
    }

    //=== method GetSQLDataNotNull()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static object GetSQLDataNotNull(DateTime dt)
    {
      // Never DBNull: a date outside the supported range is moved to its nearest end.
      if (dt < MinSqlDate)
        return MinSqlDate;
      if (dt > MaxSqlDate)
        return MaxSqlDate;
      return dt;
    }

    //=== method GetSQLData()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static object GetSQLData(int? i)
    {
      // No value is stored as DBNull.
      if (!i.HasValue)
        return DBNull.Value;
      return i.Value;
    }

    //=== method GetSQLData()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static object GetSQLData(Guid? guid)
    {
      // No value is stored as DBNull.
      if (!guid.HasValue)
        return DBNull.Value;
      return guid.Value;
    }
    #endregion Set DataBase Data values methods

  }
}
