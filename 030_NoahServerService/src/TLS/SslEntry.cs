namespace NoahServerService.TLS
{
    /// <summary>
    /// One certificate binding of the HTTP server's configuration, as NetshExtensions.ParseSslEntries
    /// reads it from command output. Nothing in the server reads its fields yet, so it declares none.
    /// </summary>
    public class SslEntry
    {
    }
}
