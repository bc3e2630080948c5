using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;

namespace NoahDownLoader
{
    public class TwoWaysServerTerminal
    {
        /// <summary>
        /// Registers a TCP remoting channel and publishes the object under remoteObjectUri.
        /// </summary>
        public static void StartListening(int port, string tcpChannelName, MarshalByRefObject remoteObject, string remoteObjectUri)
        {
            ChannelServices.RegisterChannel(CreateTcpChannel(port, tcpChannelName), false);
            RemotingServices.Marshal(remoteObject, remoteObjectUri);
        }

        /// <summary>
        /// Full type filtering lets clients pass their callback objects in.
        /// </summary>
        private static TcpChannel CreateTcpChannel(int port, string tcpChannelName)
        {
            BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
            serverProvider.TypeFilterLevel = TypeFilterLevel.Full;
            IDictionary properties = new Hashtable();
            properties["name"] = tcpChannelName;
            properties["port"] = port;
            return new TcpChannel(properties, new BinaryClientFormatterSinkProvider(), serverProvider);
        }
    }
}
