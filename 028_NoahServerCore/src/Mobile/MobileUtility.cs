using System;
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
	    return null;
    }

    /// <summary>
    /// puts a datetime value into a transport string
    /// </summary>
    /// <param name="d">datetime value</param>
    internal static string NoahMobileDateTime2String(DateTime d)
    {
	    return null;
    }

    /// <summary>
    /// returns a nullable date time
    /// returns null for null or empty string
    /// </summary>
    /// <param name="s">string with date and time</param>
    internal static DateTime? NoahMobileParse2DateTimeNullable(string s)
    {
	    return null;
    }

    /// <summary>
    /// helper function to copy an array of bytes safely. Return value
    /// will be null or an array of bytes
    /// </summary>
    internal static byte[] CopyBytes(byte[] Src)
    {
	    return null;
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
	    return 0;
    }

    internal static short ToShortActivePatient(bool? field)
    {
	    return 0;
    }

    /// <summary>
    /// nullable int from int:
    /// -1: null
    /// else 0
    /// </summary>
    internal static int? ToNullableInt(int value)
    {
	    return null;
    }

    /// <summary>
    /// null, 0 or 1
    /// </summary>
    internal static bool? ToNullableBool(short value)
    {
	    return null;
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
	    return 0;
    }
  }
}
