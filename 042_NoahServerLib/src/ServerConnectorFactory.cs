using System.Threading;

namespace NoahServerLib
{
    /// <summary>
    /// Hands out the process's one connector.
    /// </summary>
    public static class ServerConnectorFactory
    {
        private static readonly IServerConnector connector = new ServerConnector();

        public static IServerConnector GetServerConnector()
        {
            return connector;
        }

        /// <summary>
        /// ListenWS blocks the hosting thread while the server listens; Close ends it (or the next
        /// ListenWS, if none is waiting), after which it may listen again.
        /// </summary>
        private class ServerConnector : IServerConnector
        {
            private readonly ManualResetEvent closed = new ManualResetEvent( false );

            public void ListenWS()
            {
                NoahLogger.log.Info( "ServerConnector.ListenWS(): listening" );
                closed.WaitOne();
                closed.Reset();
                NoahLogger.log.Info( "ServerConnector.ListenWS(): closed" );
            }

            public void Close()
            {
                closed.Set();
            }
        }
    }
}
