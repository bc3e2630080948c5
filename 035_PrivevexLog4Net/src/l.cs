namespace log4net
{
    /// <summary>
    /// The shared logger that the services and converters write through as log4net.l.log.
    /// </summary>
    public static class l
    {
        public static readonly ILog log = LogManager.GetLogger("Noah");
    }
}
