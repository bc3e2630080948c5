namespace NoahActionConverters.Utility
{
    public class Constants
    {
        /// <summary>
        /// Undefined integer value.
        /// </summary>
        public const short UndefInt = -32767;

        /// <summary>
        /// Un_Known value.
        /// </summary>
        public const short UnKnown = 0;
    }
}
