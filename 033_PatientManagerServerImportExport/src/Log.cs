using log4net;

namespace PatientManagerServer.ImportExport
{
    /// <summary>
    /// Logger of the archive export.
    /// </summary>
    internal static class Log
    {
        public static readonly ILog log = LogManager.GetLogger(typeof(Log));
    }
}
