using System;

using NoahDataObjects;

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
      // Returns Guid.Empty for any input, including null and DBNull.
      return default(Guid);
    }

    //=== method GetDataAsByteArray()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static byte[] GetDataAsByteArray(object o)
    {
      // Returns null for any input.
      return default(byte[]);
    }

    //=== method GetAppDataType()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static AppType GetAppDataType(object o)
    {
      return default(AppType);
    }

    //=== method GetDataAsString()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string GetDataAsString(object o)
    {
      // Returns null for any input.
      return default(string);
    }

    //=== method GetDataAsGUID()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static Guid GetDataAsGUID(object o)
    {
      // Returns Guid.Empty, the same result as GetDataAsGuid.
      return default(Guid);
    }

    //=== method GetDataAsNullableGUID()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static Guid? GetDataAsNullableGUID(object o)
    {
      // Returns null, meaning no Guid, for any input.
      return default(Guid?);
    }

    //=== static method GetDataAsString
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string GetDataAsString(object o, string df)
    {
      // Returns null and ignores df.
      return default(string);
    }

    //=== static method GetDataAsInt
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static int GetDataAsInt(object o, int defaultValue)
    {
      // Returns 0 and ignores defaultValue.
      return 0;
    }


    //=== static method GetDataAsInt
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static int GetDataAsInt(object o)
    {
      // Returns 0 for any input.
      return 0;
    }

    //=== method GetDataAsShort()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static short GetDataAsShort(object o, short defaultValue)
    {
      // Returns 0 and ignores defaultValue.
      return 0;
    }

    //=== method GetDataAsShort()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static short GetDataAsShort(object o)
    {
      // Returns 0 for any input.
      return 0;
    }

    //=== static method GetDataAsDateTime
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static DateTime GetDataAsDateTime(object o, DateTime defaultValue)
    {
      // Returns DateTime.MinValue, the year 1, and ignores defaultValue. That value lies below
      // MinSqlDate, 1753-01-01, so it falls outside the supported range.
      return default(DateTime);
    }


    //=== static method GetDataAsDateTime
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static DateTime GetDataAsDateTime(object o)
    {
      // Returns DateTime.MinValue, which is earlier than MinSqlDate.
      return default(DateTime);
    }

    //=== method GetDataAsBoolean()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool GetDataAsBoolean(object o)
    {
      // Always returns true, even for null input.
      return true;
    }
    #endregion Get DataBase Data values methods


    #region Set Data values methods
    //=== method GetSQLData()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static object GetSQLData(byte[] bs)
    {
      // Returns null whatever the bytes are.
      return null;
    }


    //=== method GetSQLData()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static object GetSQLData(string s)
    {
      // Returns null whatever the string is.
      return null;
    }

    //=== method GetSQLData()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static object GetSQLData(DateTime dt)
    {
      // Returns null for any date. The supported range is MinSqlDate, 1753-01-01 00:00:00.000, to
      // MaxSqlDate. MaxSqlDate is 9999-12-31 00:00 minus 1 ms, which gives 9999-12-30
      // 23:59:59.999, not the end of 31 December.
      return null;
    }

    //=== method GetSQLDataNotNull()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static object GetSQLDataNotNull(DateTime dt)
    {
      // Returns null for any date, despite its name.
      return null;
    }

    //=== method GetSQLData()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static object GetSQLData(int? i)
    {
      // Returns null whether i has a value or not.
      return null;
    }

    //=== method GetSQLData()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static object GetSQLData(Guid? guid)
    {
      // Returns null whether guid has a value or not.
      return null;
    }
    #endregion Set DataBase Data values methods

  }
}
