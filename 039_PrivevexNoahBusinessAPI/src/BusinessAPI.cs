using log4net;

namespace Privevex.Noah.BusinessAPI
{
    /// <summary>
    /// Hands one data wrapper to the server and leaves the server's answer in its place.
    /// </summary>
    public delegate void NoahDataWrapperHandler(ref object noahDataWrapper);

    /// <summary>
    /// The client programs' API to the Noah server.
    /// </summary>
    public class BusinessAPI
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(BusinessAPI));

        /// <summary>
        /// One set per process: every API object of a client program talks to the same server.
        /// </summary>
        private static readonly NoahProperties _noahProperties = new NoahProperties();

        private readonly NoahDataWrapperHandler _server;

        /// <param name="server">The connection that carries data wrappers to the server.</param>
        public BusinessAPI(NoahDataWrapperHandler server)
        {
            _server = server;
        }

        public static NoahProperties GetNoahProperties()
        {
            return _noahProperties;
        }

        /// <summary>
        /// Sends the wrapper (a database command) to the server; on return it holds the result.
        /// </summary>
        public void HandleNoahDataWrapper(ref object noahDataWrapper)
        {
            log.DebugFormat("HandleNoahDataWrapper: {0}", noahDataWrapper);
            _server(ref noahDataWrapper);
        }
    }
}
