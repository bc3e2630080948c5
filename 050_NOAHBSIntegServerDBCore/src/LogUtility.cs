using System;
using log4net;
using log4net.Config;

namespace NOAHBSIntegServerDBCore
{
    /// <summary>
    /// Log helpers of the business-system integration: one log4net logger, levels by name.
    /// </summary>
    public static class LogUtility
    {
        private static readonly ILog log = LogManager.GetLogger("NOAHBSIntegServer");

        public static void logVERBOSE(String message)
        {
            log.Debug(message);
        }

        public static void logINFO(String message)
        {
            log.Info(message);
        }

        public static void logWARN(String message)
        {
            log.Warn(message);
        }

        public static void logERROR(String message)
        {
            log.Error(message);
        }

        /// <summary>
        /// Reads the log4net configuration of the program's configuration file again.
        /// </summary>
        public static void reInitializeLogger()
        {
            XmlConfigurator.Configure();
        }
    }
}
