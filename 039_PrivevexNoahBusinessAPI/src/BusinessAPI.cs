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

        /// <summary>
        /// Sends one command with its arguments and returns the server's answer.
        /// </summary>
        internal object Request(string command, params object[] arguments)
        {
            object o = new NoahDataWrapper { Command = command, Arguments = arguments };
            HandleNoahDataWrapper(ref o);
            return o;
        }

        public VisitBrowser VisitBrowser
        {
            get { return new VisitBrowser(this); }
        }

        /// <summary>
        /// The global configuration.
        /// </summary>
        public NoahConfiguration GetNoahConfiguration()
        {
            return (NoahConfiguration)Request("GetNoahConfiguration");
        }

        /// <summary>
        /// The configuration of one integration, over the global one it inherits.
        /// </summary>
        public NoahConfiguration GetIntegrationConfiguration(string integrationName)
        {
            return (NoahConfiguration)Request("GetIntegrationConfiguration", integrationName);
        }

        public string[] GetIntegrationNames()
        {
            return (string[])Request("GetIntegrationNames");
        }

        /// <summary>
        /// The name of the user logged in on this connection.
        /// </summary>
        public string GetUserName()
        {
            return (string)Request("GetUserName");
        }

        /// <summary>
        /// The user logged in on this connection.
        /// </summary>
        public User CurrentUser
        {
            get { return (User)Request("GetCurrentUser"); }
        }

        /// <summary>
        /// The patient of that GUID, whatever patient groups it is in.
        /// </summary>
        public PatientData GetPatient(System.Guid patientGuid)
        {
            return (PatientData)Request("GetPatient", patientGuid);
        }
    }
}
