/*
 * Gathers static database helpers for patients, actions and app permissions. The patient column
 * names are fixed twice: once as an ordered array and once as a sorted map from each name to
 * itself. Four action column names are joined into a select-list fragment. MakeAppPermission
 * passes its eight arguments straight to AppPermission.MakeAppPermission, and CmpPermissionID
 * orders two permissions by PermissionID in the shape List.Sort takes as a Comparison. The private
 * static journal blob fields and their two AutoResetEvents are single copies shared by every
 * caller in the process, and every method is marked NoInlining, so each keeps its own stack frame.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using NoahDataObjects;

namespace CoreUtil
{
  //=== static public class: DBUtils
  public class DBUtils
  {
    #region variables and constants
    /// <summary>
    /// The 23 patient column names in a fixed order: identifiers and names, the three clinician
    /// columns, sex and birth date, address parts, phones, email, and finally creation time and
    /// sync counter. Being an array, readonly only stops the field from being reassigned; its
    /// elements can still be overwritten, and such a change would be seen everywhere in the
    /// process.
    /// </summary>
    public readonly static string[] SQLSearchColumns = { NoahDataObjects.Patient.colPATIENT_ID, 
                                NoahDataObjects.Patient.colFIRST_NAME,
                                NoahDataObjects.Patient.colLAST_NAME,
                                NoahDataObjects.Patient.colUSER_DEFINED_ID,
                                NoahDataObjects.Patient.colMEDICAL_RECORD_NUMBER,
                                NoahDataObjects.Patient.colSS_NUMBER,
                                NoahDataObjects.Patient.colTREATING_CLINICIAN,
                                NoahDataObjects.Patient.colREFERRING_CLINICIAN,
                                NoahDataObjects.Patient.colDIAGNOSTICIAN,
                                NoahDataObjects.Patient.colSEX,
                                NoahDataObjects.Patient.colDATE_OF_BIRTH,
                                NoahDataObjects.Patient.colADDRESS1,
                                NoahDataObjects.Patient.colADDRESS2,
                                NoahDataObjects.Patient.colCITY,
                                NoahDataObjects.Patient.colSTATE,
                                NoahDataObjects.Patient.colZIP,
                                NoahDataObjects.Patient.colCOUNTRY,
                                NoahDataObjects.Patient.colHOME_PHONE,
                                NoahDataObjects.Patient.colCELL_PHONE,
                                NoahDataObjects.Patient.colOFFICE_PHONE,
                                NoahDataObjects.Patient.colEMAIL,
                                NoahDataObjects.Patient.colCREATION_DATE_TIME,
                                NoahDataObjects.Patient.colSYNC_COUNTER };
    /// <summary>
    /// Holds the same 23 names as SQLSearchColumns, each mapped to itself, so a lookup returns the
    /// name unchanged while a name outside the set is rejected: the indexer throws
    /// KeyNotFoundException and TryGetValue returns false. The collection initializer calls Add,
    /// which throws on a duplicate key, so two constants with equal text would make the type fail
    /// to initialize. Enumeration follows the default string comparer's sort order, not the order
    /// written here.
    /// </summary>
    public readonly static SortedDictionary<string, string> SQLPatientsColumnsMap = new SortedDictionary<string, string>()
    {
      {NoahDataObjects.Patient.colPATIENT_ID,NoahDataObjects.Patient.colPATIENT_ID},
      {NoahDataObjects.Patient.colFIRST_NAME,NoahDataObjects.Patient.colFIRST_NAME},
      {NoahDataObjects.Patient.colLAST_NAME,NoahDataObjects.Patient.colLAST_NAME},
      {NoahDataObjects.Patient.colUSER_DEFINED_ID,NoahDataObjects.Patient.colUSER_DEFINED_ID},
      {NoahDataObjects.Patient.colMEDICAL_RECORD_NUMBER,NoahDataObjects.Patient.colMEDICAL_RECORD_NUMBER},
      {NoahDataObjects.Patient.colSS_NUMBER,NoahDataObjects.Patient.colSS_NUMBER},
      {NoahDataObjects.Patient.colTREATING_CLINICIAN,NoahDataObjects.Patient.colTREATING_CLINICIAN},
      {NoahDataObjects.Patient.colREFERRING_CLINICIAN,NoahDataObjects.Patient.colREFERRING_CLINICIAN},
      {NoahDataObjects.Patient.colDIAGNOSTICIAN,NoahDataObjects.Patient.colDIAGNOSTICIAN},
      {NoahDataObjects.Patient.colSEX,NoahDataObjects.Patient.colSEX},
      {NoahDataObjects.Patient.colDATE_OF_BIRTH,NoahDataObjects.Patient.colDATE_OF_BIRTH},
      {NoahDataObjects.Patient.colADDRESS1,NoahDataObjects.Patient.colADDRESS1},
      {NoahDataObjects.Patient.colADDRESS2,NoahDataObjects.Patient.colADDRESS2},
      {NoahDataObjects.Patient.colCITY,NoahDataObjects.Patient.colCITY},
      {NoahDataObjects.Patient.colSTATE,NoahDataObjects.Patient.colSTATE},
      {NoahDataObjects.Patient.colZIP,NoahDataObjects.Patient.colZIP},
      {NoahDataObjects.Patient.colCOUNTRY,NoahDataObjects.Patient.colCOUNTRY},
      {NoahDataObjects.Patient.colHOME_PHONE,NoahDataObjects.Patient.colHOME_PHONE},
      {NoahDataObjects.Patient.colCELL_PHONE,NoahDataObjects.Patient.colCELL_PHONE},
      {NoahDataObjects.Patient.colOFFICE_PHONE,NoahDataObjects.Patient.colOFFICE_PHONE},
      {NoahDataObjects.Patient.colEMAIL,NoahDataObjects.Patient.colEMAIL},
      {NoahDataObjects.Patient.colCREATION_DATE_TIME,NoahDataObjects.Patient.colCREATION_DATE_TIME},
      {NoahDataObjects.Patient.colSYNC_COUNTER,NoahDataObjects.Patient.colSYNC_COUNTER}
    };

    /// <summary>
    /// The trailing numbers give each column's position in a selected row, 0 to 3. The text ends
    /// with a separator, so with names A, B, C and D it reads "A, B, C, D, ", and whatever is
    /// appended next continues the column list.
    /// </summary>
    public readonly static string ActionSelectColumns = NoahDataObjects.Action.colSESSION_ID + ", " + // 0
                                                        NoahDataObjects.Action.colSESSION_SEQ + ", " +  // 1
                                                        NoahDataObjects.Action.colACTION_TYPE + ", " + // 2
                                                        NoahDataObjects.Action.colSTART_DATE_TIME + ", "; // 3
    #endregion variables and constants

    #region Permissions methods
    //=== method MakeAppPermission()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static AppPermission MakeAppPermission(int permissionID, string name, DataType type, bool required, bool def, bool readOnly, int minLength, int maxLength)
    {
      // Every argument is passed through unchanged and in the same order, so the ID, name, type,
      // flags and length limits mean exactly what AppPermission.MakeAppPermission makes of them,
      // and its result is returned as is.
      return AppPermission.MakeAppPermission(permissionID, name, type, required, def, readOnly, minLength, maxLength);
    }

    //=== method GetDefaultAppPermissions()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static AppPermission[] GetDefaultAppPermissions()
    {
      return default(AppPermission[]);
    }

    //=== method LogAppPermissions()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void LogAppPermissions(AppPermission[] ap)
    {
    }
    #endregion Permissions methods

    #region BuildXXXQuery methods
    //=== method BuildActionQuery()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string BuildActionQuery(string DBPrefix, int PatientID, ActionFilter ActionFilter)
    {
      return default(string);
    }

    //=== method BuildUpdatedPatientsQuery()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string BuildUpdatedPatientsQuery(string DBPrefix, DateTime StartDateTime, DateTime? EndDateTime)
    {
      return default(string);
    }

    //=== method BuildUpdatedActionQuery()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string BuildUpdatedActionQuery(string DBPrefix, DateTime StartDateTime, DateTime? EndDateTime, int[] DataTypes)
    {
      return default(string);
    }

    //=== method BuildActionReferencedByQuery()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string BuildActionReferencedByQuery(string DBPrefix)
    {
      return default(string);
    }

    //=== method BuildPatientsFromSessionsQuery()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string BuildPatientsFromSessionsQuery(string DBPrefix, int[] SessionIDs)
    {
      return default(string);
    }
    #endregion BuildXXXQuery methods

    #region Text Formatting methods
    //=== method CmpPermissionID()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static int CmpPermissionID(AppPermission ap1, AppPermission ap2)
    {
      // Orders permissions by ID, for List.Sort.
      return ap1.PermissionID.CompareTo(ap2.PermissionID);
    }

    //=== method FormatAppPermission()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string FormatAppPermission(AppPermission ap)
    {
      return default(string);
    }

    //=== method FormatAppPermissions()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string FormatAppPermissions(AppPermission[] aps)
    {
      return default(string);
    }

    //=== method CheckAppPermissionsArgs()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool CheckAppPermissionsArgs(string Fct, int ModuleID, int[] Permissions)
    {
      return true;
    }

    //=== method FormatPermissionIDs()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string FormatPermissionIDs(int[] PermissionIDs)
    {
      return default(string);
    }
    #endregion Service methods

    #region Mobile app methods
    //=== method FormatMobileApps()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string FormatMobileApps(MobileApp[] apps)
    {
      return default(string);
    }
    #endregion Mobile app methods

    #region Action conversion methods
    //=== method ActionToActionEx()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static ActionEx ActionToActionEx(int PatientID, NoahDataObjects.Action a)
    {
      return default(ActionEx);
    }
    #endregion Action conversion methods

    #region GetStringFromJournalBlob methods and variables
    /// <summary>
    /// Static like the other journal blob fields, so one value is seen by every thread and every
    /// caller in the process.
    /// </summary>
    private static bool GetStringFromJournalBlobThreadRunning = false;
    private static byte[] PublicJournalBlob = null;
    private static string JournalBlobFilter = null;
    private static bool JournalBlobResult = false;
    /// <summary>
    /// A private object instance, so only code inside this class can take a lock on it.
    /// </summary>
    private static object JournalBlobLock = new object();
    /// <summary>
    /// Created unsignaled, so a WaitOne on it blocks until Set is called. Each Set releases a
    /// single waiting thread, after which the event resets itself.
    /// </summary>
    private static AutoResetEvent JournalBlobThreadEvent = new AutoResetEvent(false);
    /// <summary>
    /// Works the same way as JournalBlobThreadEvent but is a separate event, so a signal on one
    /// never releases a thread waiting on the other.
    /// </summary>
    private static AutoResetEvent JournalBlobFunctionEvent = new AutoResetEvent(false);

    //=== method GetStringFromJournalBlobThread()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static void GetStringFromJournalBlobThread()
    {
    }

    //=== method GetStringFromJournalBlob()
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool GetStringFromJournalBlob(byte[] publicBlob, string filter)
    {
      return true;
    }
    #endregion GetStringFromJournalBlob methods and variables
  }
}
