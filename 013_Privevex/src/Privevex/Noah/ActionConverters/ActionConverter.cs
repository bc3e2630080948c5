using log4net;

namespace Privevex.Noah.ActionConverters
{
    /// <summary>
    /// Logger of the binary record parsers.
    /// </summary>
    public static class ActionConverter
    {
        public static readonly ILog log = LogManager.GetLogger(typeof(ActionConverter));
    }
}
