namespace Common.MobileApp
{
    /// <summary>
    /// A mobile app present on the server, with its metadata.
    /// </summary>
    public class MobileApp
    {
        public int ModuleID { get; set; }

        /// <summary>
        /// Whether the app was accepted: 0 pending, 1 accepted, 2 rejected.
        /// </summary>
        public int AcceptState { get; set; }
    }
}
