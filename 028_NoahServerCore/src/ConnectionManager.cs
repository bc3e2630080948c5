using System;
using System.Collections.Generic;
using System.Linq;
using NoahServerLib;

namespace NoahServerCore
{
    /// <summary>
    /// The clients connected to the server, by connection guid, with the callback each gave for
    /// the server's events (none for a client that takes no events).
    /// </summary>
    public class ConnectionManager : ManagerIF, IConnectionManager
    {
        /// <summary>
        /// The event a client gets when it is to select a patient; its parameter is the patient id
        /// (1 is GlobalObjectsManager.GlobalObjectsUpdatedEvent).
        /// </summary>
        public const int SelectPatientEvent = 3;

        readonly Dictionary<Guid, KeyValuePair<ConnectedClientInfo, INoahClient>> clients = new Dictionary<Guid, KeyValuePair<ConnectedClientInfo, INoahClient>>();

        /// <summary>
        /// Lives as long as the server; remoting never expires it.
        /// </summary>
        public override object InitializeLifetimeService()
        { return (null); }

        /// <summary>
        /// Connects a client under its connection guid (a second connect replaces the first);
        /// the empty guid is refused.
        /// </summary>
        public bool Connect(ConnectedClientInfo clientInfo, INoahClient noahClient)
        {
            if (clientInfo.ConnectionGuid == Guid.Empty)
                throw new ArgumentException("ConnectionManager.Connect(): bad connection guid " + clientInfo.ConnectionGuid);

            clientInfo.ConnectTime = clientInfo.LastPing = DateTime.Now;
            lock (clients)
                clients[clientInfo.ConnectionGuid] = new KeyValuePair<ConnectedClientInfo, INoahClient>(clientInfo, noahClient);
            NoahLogger.log.InfoFormat("ConnectionManager.Connect(): {0} {1} {2}", clientInfo.ConnectionGuid, clientInfo.ComputerName, clientInfo.UserName);
            return true;
        }

        /// <summary>
        /// False for a connection the server does not know.
        /// </summary>
        public bool Ping(Guid connectionGuid)
        {
            lock (clients)
            {
                KeyValuePair<ConnectedClientInfo, INoahClient> client;
                if (!clients.TryGetValue(connectionGuid, out client))
                    return false;
                client.Key.LastPing = DateTime.Now;
                return true;
            }
        }

        public bool Disconnect(Guid connectionGuid)
        {
            lock (clients)
            {
                NoahLogger.log.InfoFormat("ConnectionManager.Disconnect(): {0}", connectionGuid);
                return clients.Remove(connectionGuid);
            }
        }

        public ConnectedClientInfo[] ConnectedClients
        {
            get
            {
                lock (clients)
                    return clients.Values.Select(client => client.Key).ToArray();
            }
        }

        /// <summary>
        /// Tells the client connected under connectionGuid, through its callback, to select a
        /// patient; false for a connection the server does not know, one that takes no events, or
        /// one that cannot be reached.
        /// </summary>
        public bool SelectPatient(Guid connectionGuid, int patientId)
        {
            KeyValuePair<ConnectedClientInfo, INoahClient> client;
            lock (clients)
            {
                if (!clients.TryGetValue(connectionGuid, out client) || client.Value == null)
                    return false;
            }
            try
            {
                client.Value.Notify(new NotifyEventArgs(SelectPatientEvent, patientId.ToString()));
                return true;
            }
            catch (Exception ex)
            {
                NoahLogger.log.ErrorFormat("ConnectionManager.SelectPatient({0}, {1}): {2}", connectionGuid, patientId, ex.Message);
                return false;
            }
        }

        internal INoahClient[] NoahClients
        {
            get
            {
                lock (clients)
                    return clients.Values.Where(client => client.Value != null).Select(client => client.Value).ToArray();
            }
        }
    }
}
