using log4net;

namespace NoahServerLib
{
    /// <summary>
    /// The server's log4net logger.
    /// </summary>
    public class NoahLogger
    {
        public static readonly ILog log = LogManager.GetLogger( typeof( NoahLogger ) );
    }
}
