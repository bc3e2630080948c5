using log4net;

namespace Privevex.Noah.ActionConverters
{
    /// <summary>
    /// Logger of the REM, HIT and remote control converters.
    /// </summary>
    public static class LOG
    {
        public static readonly ILog log = LogManager.GetLogger(typeof(LOG));
    }
}
