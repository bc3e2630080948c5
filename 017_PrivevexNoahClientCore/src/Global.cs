namespace Privevex.Noah.ClientCore
{
    public static class Global
    {
        /// <summary>
        /// Root of the running engine; set by ClientApp.Start, null again after ClientApp.Stop.
        /// </summary>
        public static ClientRoot g_Root = null;
    }
}
