using log4net;

namespace NoahDatabaseCoreCloud
{
    /// <summary>
    /// Trace of the cloud API calls: each wrapper method writes its name here before it calls the
    /// service. Only the name is written, never arguments or payloads.
    /// </summary>
    internal static class TADProxy
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(TADProxy));

        internal static void WriteDebugFile(string methodName)
        {
            log.Debug(methodName);
        }
    }
}
