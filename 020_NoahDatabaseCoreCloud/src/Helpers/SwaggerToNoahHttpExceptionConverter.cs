/*
 * Offers an entry point that takes an exception. Its body is empty, so calls return normally.
 */
using System;

namespace NoahDatabaseCoreCloud.Helpers
{
    class SwaggerToNoahHttpExceptionConverter
    {
        internal static void ConvertAndThrow(Exception ex)
        {
        }
    }
}
