namespace NoahServerLib
{
    /// <summary>
    /// The files of the server's private certificate authority, in the server's settings folder:
    /// the root certificate (DER) whose public key the clients pin.
    /// </summary>
    public static class PrivateCAFiles
    {
        public const string RootFilename = "NoahServerRootCA.cer";
    }
}
