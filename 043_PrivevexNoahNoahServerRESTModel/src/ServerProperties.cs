/*
 * Server settings a client reads, held as plain properties with no behaviour of their own or
 * checks on their values.
 */
using System;

namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// The server's settings that a client needs to know.
    /// </summary>
    public class ServerProperties
    {
        public string MachineName { get; set; }

        public DateTime StartTime { get; set; }

        public string InstallationType { get; set; }

        public bool RESTCommunication { get; set; }

        public int TCPPort { get; set; }

        public int SignalRTCPPort { get; set; }

        public bool BroadCastEnabled { get; set; }

        public int BroadcastPort { get; set; }

        /// <summary>
        /// Both timing values are plain ints; no unit travels with them.
        /// </summary>
        public int ClientTimeout { get; set; }

        public int PingTime { get; set; }

        public bool AllowCreateUserAtLogon { get; set; }

        public bool HIPAALogEnabled { get; set; }

        public bool MobileAppEditPatientsEnabled { get; set; }
    }
}
