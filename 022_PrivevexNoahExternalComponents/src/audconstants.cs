namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// Used to hold all the database table names, column names
    /// and their values that belongs to AUD_GLB table.
    /// </summary>
    public class audconstants
    {
        /// <summary>
        /// The UNDEF_INT
        /// </summary>
        public const short UndefInt = -32767;

        /// <summary>
        /// The UN_KNOWN
        /// </summary>
        public const short UnKnown = 0;
    }
}
