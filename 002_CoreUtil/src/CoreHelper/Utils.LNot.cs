namespace CoreHelper
{
    public partial class Utils
    {
        /// <summary>
        /// The bitwise complement, used by the log data encoding of WriteData.
        /// </summary>
        public static int LNot(int value)
        {
            return ~value;
        }
    }
}
