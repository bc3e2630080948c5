using log4net;

namespace NoahActionConverters
{
    /// <summary>
    /// Logger of the REM 500 to 501 converter.
    /// </summary>
    internal static class Log
    {
        public static readonly ILog log = LogManager.GetLogger(typeof(Log));
    }
}
