namespace Privevex.Noah.Public.Model
{
    /// <summary>
    /// Names and values the mobile API and its clients share.
    /// </summary>
    public static class Constant
    {
        public const string RemoteHostIDHeader = "remotehost-id";

        /// <summary>
        /// The lowest api-version a remote host may send.
        /// </summary>
        public const string RequiredRemoteHostVersion = "1.0";
    }
}
