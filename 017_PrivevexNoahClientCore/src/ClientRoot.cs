using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using NoahServerLib;
using Privevex.Noah.ClientIF;
using Privevex.Noah.ClientIF.NoahCommunications;
using BusinessApi = Privevex.Noah.BusinessAPI.BusinessAPI;

namespace Privevex.Noah.ClientCore
{
    /// <summary>
    /// Root of the client engine, one a process (NoahClientSingleton): the keep-alive timer,
    /// standby and resume around sleep, and the current patient and user.
    /// It connects over .NET Remoting to the server that the client's settings name (ServerName,
    /// ServerPort, as IClientCore reads them) with a callback for the server's events; each ping
    /// tells the server the engine lives, and connects again when the server was not reached or
    /// no longer knows the connection. Standby drops the connection; resume connects again.
    /// </summary>
    public class ClientRoot
    {
        private readonly NoahClient m_Client;
        private readonly Timer m_PingTimer;
        private readonly object m_ConnectLock = new object();
        private readonly ServerCallback m_Callback;
        private IServerManager m_Server;
        private static TcpChannel s_Channel;

        /// <summary>
        /// The server's root object (028 ServerCore.ServerManagerUri).
        /// </summary>
        public const string ServerManagerUri = "ServerManagerIF";

        /// <summary>
        /// The connection's guid at the server; a new one for each connect.
        /// </summary>
        public Guid ConnectionGuid { get; private set; }

        public bool IsConnected { get { return m_Server != null; } }

        /// <summary>
        /// Raised for each event the server sends the engine (NotifyEventArgs.EventType: 1 global
        /// objects updated, 2 patient updated, 3 select patient, 4 import finished).
        /// </summary>
        public event EventHandler<NotifyEventArgs> ServerEvent;

        /// <summary>
        /// Milliseconds between keep-alive pings; read when the timer is enabled.
        /// </summary>
        public int PingInterval = 30000;

        public bool PingTimerEnabled { get; private set; }
        public bool IsStandby { get; private set; }
        public DateTime LastPing { get; private set; }

        /// <summary>
        /// 0 when no patient (user) is selected.
        /// </summary>
        public int CurrentPatientID { get; set; }
        public int CurrentUserID { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ClientRoot(NoahClient nc)
        {
            m_Client = nc;
            m_Callback = new ServerCallback(this);
            m_PingTimer = new Timer(PingTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PingTimerEnable(bool enable)
        {
            lock (m_PingTimer)
            {
                int interval = enable ? PingInterval : Timeout.Infinite;
                m_PingTimer.Change(interval, interval);
                PingTimerEnabled = enable;
            }
            log4net.l.log.DebugFormat("ClientRoot.PingTimerEnable({0})", enable);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PingTimerCallback(object state)
        {
            Ping();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Ping()
        {
            LastPing = DateTime.Now;
            if (log4net.l.log.IsDebugEnabled) log4net.l.log.DebugFormat("ClientRoot.Ping() InstanceID={0}", m_Client.InstanceID);
            if (IsStandby)
                return;
            lock (m_ConnectLock)
            {
                if (m_Server == null)
                {
                    Connect();
                    return;
                }
                try
                {
                    if (m_Server.ConnectionManager.Ping(ConnectionGuid))
                        return;
                    // The server no longer knows the connection (it was restarted).
                    log4net.l.log.WarnFormat("ClientRoot.Ping() the server does not know connection {0}: connecting again", ConnectionGuid);
                }
                catch (Exception e)
                {
                    log4net.l.log.ErrorFormat("ClientRoot.Ping() the server is lost: {0}", e.Message);
                }
                m_Server = null;
                Connect();
            }
        }

        /// <summary>
        /// Connects to the server of the client's settings; false (logged) when it is not reached,
        /// the next ping tries again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Connect()
        {
            string url = null;
            lock (m_ConnectLock)
            {
                try
                {
                    NoahClientConnect settings = new NoahClientConnect();
                    int instanceID;
                    settings.Connect(out instanceID);
                    IClientCore clientCore = settings.GetClientCore(instanceID);
                    url = String.Format("tcp://{0}:{1}/{2}", clientCore.ServerName, clientCore.ServerPort, ServerManagerUri);
                    settings.Disconnect(instanceID);

                    RegisterChannel();
                    IServerManager server = (IServerManager)Activator.GetObject(typeof(IServerManager), url);
                    Guid connectionGuid = Guid.NewGuid();
                    ConnectedClientInfo info = new ConnectedClientInfo
                    {
                        ConnectionGuid = connectionGuid,
                        ClientIP = LocalAddress(),
                        ComputerName = Environment.MachineName,
                        UserId = CurrentUserID,
                        UserName = Environment.UserName,
                        RemoteProcessId = Process.GetCurrentProcess().Id,
                        ClientVersion = typeof(ClientRoot).Assembly.GetName().Version.ToString()
                    };
                    if (!server.ConnectionManager.Connect(info, m_Callback))
                    {
                        log4net.l.log.ErrorFormat("ClientRoot.Connect() {0} refused the connection", url);
                        return false;
                    }
                    ConnectionGuid = connectionGuid;
                    m_Server = server;
                    log4net.l.log.InfoFormat("ClientRoot.Connect() connected to {0} as {1}", url, connectionGuid);
                    return true;
                }
                catch (Exception e)
                {
                    log4net.l.log.ErrorFormat("ClientRoot.Connect() {0} not reached: {1}", url, e.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// The server drops the connection; the engine holds none until the next connect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Disconnect()
        {
            lock (m_ConnectLock)
            {
                if (m_Server == null)
                    return;
                try
                {
                    m_Server.ConnectionManager.Disconnect(ConnectionGuid);
                    log4net.l.log.InfoFormat("ClientRoot.Disconnect() {0}", ConnectionGuid);
                }
                catch (Exception e)
                {
                    log4net.l.log.ErrorFormat("ClientRoot.Disconnect() {0}: {1}", ConnectionGuid, e.Message);
                }
                m_Server = null;
            }
        }

        /// <summary>
        /// The client programs' API to the server over this connection.
        /// </summary>
        public BusinessApi BusinessAPI
        {
            get { return new BusinessApi(HandleNoahDataWrapper); }
        }

        /// <summary>
        /// Carries a request of the business API to the server's handler; the answer takes its place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HandleNoahDataWrapper(ref object noahDataWrapper)
        {
            IServerManager server = m_Server;
            if (server == null)
                throw new InvalidOperationException("The Noah client is not connected to the Noah server.");
            server.NoahServerSideManager.HandleNoahDataWrapper(ref noahDataWrapper, ConnectionGuid);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void OnServerEvent(NotifyEventArgs args)
        {
            log4net.l.log.InfoFormat("ClientRoot.OnServerEvent() EventType={0} Param4={1}", args.EventType, args.Param4);
            EventHandler<NotifyEventArgs> handler = ServerEvent;
            if (handler != null) handler(this, args);
        }

        /// <summary>
        /// One channel a process, on a free port: it also takes the server's calls to the callback.
        /// </summary>
        private static void RegisterChannel()
        {
            lock (typeof(ClientRoot))
            {
                if (s_Channel != null)
                    return;
                IDictionary properties = new Hashtable();
                properties["name"] = "NoahClientTcp";
                properties["port"] = 0;
                BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
                s_Channel = new TcpChannel(properties, new BinaryClientFormatterSinkProvider(), provider);
                ChannelServices.RegisterChannel(s_Channel, false);
            }
        }

        private static string LocalAddress()
        {
            try
            {
                IPAddress address = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                return address == null ? IPAddress.Loopback.ToString() : address.ToString();
            }
            catch (SocketException)
            {
                return IPAddress.Loopback.ToString();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Standby()
        {
            IsStandby = true;
            log4net.l.log.Info("ClientRoot.Standby()");
            Disconnect();
        }

        /// <param name="reconnect">true pings at once instead of waiting for the timer's first interval.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Resume(bool reconnect)
        {
            IsStandby = false;
            log4net.l.log.InfoFormat("ClientRoot.Resume({0})", reconnect);
            if (reconnect) Ping();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetPatientAndUser()
        {
            log4net.l.log.InfoFormat("ClientRoot.ResetPatientAndUser() patient={0} user={1}", CurrentPatientID, CurrentUserID);
            CurrentPatientID = 0;
            CurrentUserID = 0;
        }

        /// <summary>
        /// The engine's callback at the server: the server's events reach the root through it.
        /// </summary>
        private class ServerCallback : MarshalByRefObject, NoahServerLib.INoahClient
        {
            private readonly ClientRoot m_Root;

            public ServerCallback(ClientRoot root)
            {
                m_Root = root;
            }

            public void Notify(NotifyEventArgs args)
            {
                m_Root.OnServerEvent(args);
            }

            /// <summary>
            /// Lives as long as the engine; remoting never expires it.
            /// </summary>
            public override object InitializeLifetimeService()
            {
                return null;
            }
        }
    }
}
