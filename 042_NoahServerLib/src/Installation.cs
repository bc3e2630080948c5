namespace NoahServerLib
{
    /// <summary>
    /// Names of the installation: the extension of the service's configuration file, the
    /// application-domain property that holds the chosen configuration file, and the folders of
    /// the shared data folder (CommonApplicationData\CompanyName\ProductName\...).
    /// </summary>
    public static class Installation
    {
        public const string WinServiceConfigExt = ".config";
        public const string LogFileLocProp = "LogFileLocation";
        public const string CompanyName = "PRIVEVEX";
        public const string ProductName = "Noah";
        public const string MsiServerReleaseSubFolder = "Server";
    }
}
