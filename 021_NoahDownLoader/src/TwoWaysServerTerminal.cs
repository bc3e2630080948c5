using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace NoahDownLoader
{
    public class TwoWaysServerTerminal
    {
        /// <summary>
        /// Meant to register a TCP remoting channel and publish the object under remoteObjectUri.
        /// </summary>
        public static void StartListening(int port, string tcpChannelName, MarshalByRefObject remoteObject, string remoteObjectUri)
        {
        }

        /// <summary>
        /// Returns null.
        /// </summary>
        private static TcpChannel CreateTcpChannel(int port, string tcpChannelName)
        {
            return null;
        }
    }
}
