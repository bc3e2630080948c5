using System;
using System.Collections;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using NoahServerLib;
using Privevex.Utility;

namespace NoahServerService.Tests
{
    /// <summary>
    /// The test's client channel (it also takes the server's calls back) and the server's root
    /// object at tcp://127.0.0.1:8085/ServerManagerIF (the port of the default remoting file name).
    /// </summary>
    static class RemotingClient
    {
        static RemotingClient()
        {
            IDictionary properties = new Hashtable();
            properties["name"] = "NoahServerTestClient";
            properties["port"] = 0;
            var provider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
            ChannelServices.RegisterChannel( new TcpChannel( properties, new BinaryClientFormatterSinkProvider(), provider ), false );
        }

        public static IServerManager ServerManager
        {
            get
            {
                return (IServerManager)Activator.GetObject( typeof( IServerManager ),
                    "tcp://127.0.0.1:" + SettingsCollection.SERVER_REMOTING_DEFAULT_SETTINGS_PORT + "/" + NoahServerCore.ServerCore.ServerManagerUri );
            }
        }
    }
}
