/*
 * Wraps one log4net logger, named after the NoahDatabaseCoreCloud type, in one shared instance
 * that callers reach through DefaultLogManager to write error and info messages.
 */
using log4net;

namespace NoahDatabaseCoreCloud.Helpers
{
    /// <summary>
    /// The log of the cloud database layer (log4net).
    /// </summary>
    public class cLogManager
    {
        /// <summary>
        /// The private constructor leaves this field as the only instance.
        /// </summary>
        private static readonly cLogManager defaultLogManager = new cLogManager(LogManager.GetLogger(typeof(NoahDatabaseCoreCloud)));

        private readonly ILog log;

        private cLogManager(ILog log)
        {
            this.log = log;
        }

        public static cLogManager DefaultLogManager => defaultLogManager;

        public void LogError(string message)
        {
            log.Error(message);
        }

        public void LogInfo(string message)
        {
            log.Info(message);
        }
    }
}
