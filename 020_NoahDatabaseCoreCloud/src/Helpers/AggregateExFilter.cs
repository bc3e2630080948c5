/*
 * Three filters each pass an incoming exception to the imported FindException helper from
 * CoreUtil, and each supplies a different exception type: NoahHttpException, KeyNotFoundException
 * or DuplicateNameException. Whatever that helper yields is returned as the filter's result.
 */
using Noah.Cloud.App.ApiClient.Exceptions;
using System;
using static CommonUtil.CoreUtil;

namespace NoahDatabaseCoreCloud.Helpers
{
    class AggregateExFilter
    {
        internal static Exception NoahHttpExFilter(Exception ex)
        {
            return FindException<NoahHttpException>(ex);
        }

        internal static Exception KeyNotFoundExFilter(Exception ex)
        {
            return FindException<System.Collections.Generic.KeyNotFoundException>(ex);
        }
        internal static Exception DuplicateNameExFilter(Exception ex)
        {
            return FindException<System.Data.DuplicateNameException>(ex);
        }
    }
}
