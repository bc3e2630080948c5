/*
 * Writes debug messages through log4net, but only while debug level is enabled for this logger.
 */
using log4net;

namespace CoreUtil
{
  public class CoreLogger
  {
    private static readonly ILog log = LogManager.GetLogger(typeof(CoreLogger));

    public static void LogDebug(string message)
    {
      if (log.IsDebugEnabled)
        log.Debug(message);
    }
  }
}
