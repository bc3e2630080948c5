using log4net;

namespace NoahActionConverters
{
    /// <summary>
    /// Logger of the REM 501 to 500 converter.
    /// </summary>
    internal static class LogService
    {
        public static readonly ILog log = LogManager.GetLogger(typeof(LogService));
    }
}
