using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using CoreUtil;
using NoahServerCore.Mobile;
using NoahServerLib;
using log4net;

namespace NoahServerCore
{
    /// <summary>
    /// The running server core (ServerImp.Instance): its managers, published over .NET Remoting
    /// at tcp://host:TCPPort/ServerManagerIF, and its mobile services.
    /// </summary>
    public class ServerCore : ServerImp, IDisposable
    {
        public const string ServerManagerUri = "ServerManagerIF";
        private const string ChannelName = "NoahServerTcp";

        private static readonly ILog log = LogManager.GetLogger(typeof(ServerCore));

        private readonly MobileServicesLocalHost mobileServicesLocalHost = new MobileServicesLocalHost();
        private TcpChannel channel;

        public ServerManagerIF ServerManager { get; private set; }

        /// <summary>
        /// The running core, or null before Start and after Dispose.
        /// </summary>
        public static ServerCore Current
        {
            get { return Instance as ServerCore; }
        }

        /// <summary>
        /// Creates the managers and publishes them; a failure to publish is logged and kept in
        /// the startup result, and the core runs on for the REST API.
        /// </summary>
        public static ServerCore Start()
        {
            var core = new ServerCore();
            core.ServerManager = new ServerManagerIF();
            try
            {
                // Clients hand the server their INoahClient callbacks, so the full filter level.
                var provider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
                IDictionary properties = new Hashtable();
                properties["name"] = ChannelName;
                properties["port"] = ServerSettings.Instance.TCPPort;
                core.channel = new TcpChannel(properties, new BinaryClientFormatterSinkProvider(), provider);
                ChannelServices.RegisterChannel(core.channel, false);
                RemotingServices.Marshal(core.ServerManager, ServerManagerUri, typeof(IServerManager));
                NoahLogger.log.InfoFormat("ServerCore.Start(): remoting on port {0}", ServerSettings.Instance.TCPPort);
            }
            catch (Exception ex)
            {
                log.Error("ServerCore.Start(): the managers could not be published", ex);
                core.ServerManager.StartupFailed("Remoting: " + ex.Message);
                core.CloseChannel();
            }
            Instance = core;
            core.InitializeMobile();
            return core;
        }

        /// <summary>
        /// Starts the mobile services again with the current settings.
        /// </summary>
        public override void InitializeMobile()
        {
            mobileServicesLocalHost.Stop();
            mobileServicesLocalHost.Start();
        }

        private void CloseChannel()
        {
            if (channel == null)
                return;
            try
            {
                channel.StopListening(null);
                ChannelServices.UnregisterChannel(channel);
            }
            catch (Exception ex)
            {
                log.Debug("ServerCore.CloseChannel(): " + ex.Message);
            }
            channel = null;
        }

        public void Dispose()
        {
            if (Instance == this)
                Instance = null;
            mobileServicesLocalHost.Stop();
            ServerManager.Dispose();
            CloseChannel();
        }
    }
}
