namespace Privevex.Noah.ActionConverters.Utility
{
    /// <summary>
    /// Switches of the XML writers. By default unused sections and undefined (-32767) values are
    /// stripped from the XML; setting a switch keeps them.
    /// </summary>
    public static class Definitions
    {
        public static bool bDontStripUnusedData = false;

        public static bool bDontStripUndefinedData = false;
    }
}
