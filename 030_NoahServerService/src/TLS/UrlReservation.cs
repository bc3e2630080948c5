namespace NoahServerService.TLS
{
    /// <summary>
    /// One URL reservation of the HTTP server's configuration, as NetshExtensions.ParseUrlReservations
    /// reads it from command output. Nothing in the server reads its fields yet, so it declares none.
    /// </summary>
    public class UrlReservation
    {
    }
}
