using System;
using log4net;

namespace NoahDatabaseCoreCloud.Helpers.CloudLog
{
    /// <summary>
    /// The log session of the cloud calls of one process: the data manager logs what it sends
    /// under the session's id, so that the calls of one server run can be told apart.
    /// </summary>
    public class CloudLogSession
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(CloudLogSession));
        private static readonly Lazy<CloudLogSession> serverInstance = new Lazy<CloudLogSession>(() => new CloudLogSession());

        /// <summary>
        /// The session of the server process.
        /// </summary>
        public static CloudLogSession ServerInstance => serverInstance.Value;

        public Guid SessionId { get; } = Guid.NewGuid();

        internal void Log(string message)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(SessionId + ": " + message);
            }
        }
    }
}
