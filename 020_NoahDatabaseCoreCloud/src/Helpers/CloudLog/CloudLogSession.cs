using System;

namespace NoahDatabaseCoreCloud.Helpers.CloudLog
{
    /// <summary>
    /// The log session of the cloud calls of one process, handed to the data manager.
    /// </summary>
    public class CloudLogSession
    {
        private static readonly Lazy<CloudLogSession> serverInstance = new Lazy<CloudLogSession>(() => new CloudLogSession());

        /// <summary>
        /// The session of the server process.
        /// </summary>
        public static CloudLogSession ServerInstance => serverInstance.Value;
    }
}
