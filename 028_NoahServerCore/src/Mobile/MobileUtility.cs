using System;
using System.Globalization;
using NoahServerPublic.Model;

namespace NoahServerCore.Mobile
{
  /// <summary>
  /// some static functions to do common tasks
  /// </summary>
  internal static class MobileUtility
  {
    internal static string HandleEmptyValue(string src)
    {
      return string.IsNullOrEmpty(src) ? string.Empty : src;
    }

    /// <summary>
    /// puts a datetime value into a transport string
    /// </summary>
    /// <param name="d">datetime value</param>
    internal static string NoahMobileDateTime2String(DateTime d)
    {
      return d.ToString("o", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// returns a nullable date time
    /// returns null for null or empty string
    /// </summary>
    /// <param name="s">string with date and time</param>
    internal static DateTime? NoahMobileParse2DateTimeNullable(string s)
    {
      if (string.IsNullOrEmpty(s))
        return null;
      return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
    }

    /// <summary>
    /// helper function to copy an array of bytes safely. Return value
    /// will be null or an array of bytes
    /// </summary>
    internal static byte[] CopyBytes(byte[] Src)
    {
      return Src == null ? null : (byte[])Src.Clone();
    }

    /// <summary>
    /// converts a nullable int to a value of [int,double,char,string]:
    /// -1 for null or 0 for a non null value
    /// helper function for convertig database content
    /// </summary>
    /// <param name="field">database value</param>
    /// <returns>value as of int</returns>
    internal static int ToInt(int? field)
    {
      return field ?? -1;
    }

    internal static short ToShortActivePatient(bool? field)
    {
      if (field == null)
        return -1;
      return (short)(field.Value ? 1 : 0);
    }

    /// <summary>
    /// nullable int from int:
    /// -1: null
    /// else 0
    /// </summary>
    internal static int? ToNullableInt(int value)
    {
      if (value == -1)
        return null;
      return value;
    }

    /// <summary>
    /// null, 0 or 1
    /// </summary>
    internal static bool? ToNullableBool(short value)
    {
      if (value == -1)
        return null;
      return value != 0;
    }

    /// <summary>
    /// converts a nullable short to a value of [int,double,char,string]:
    /// -1 for null or 0 for a non null value
    /// helper function for convertig database content
    /// </summary>
    /// <param name="field">database value</param>
    /// <returns>value as of int</returns>
    internal static short ToShort(short? field)
    {
      return field ?? -1;
    }
  }
}
