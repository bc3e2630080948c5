/*
 * Declares a static local IP address lookup whose body returns null without reading any network
 * interface.
 */
using System.Net.Sockets;

namespace NoahDatabaseCoreCloud.Helpers
{
    class ClientIP
    {
        internal static string GetLocalIPAddress()
        {
            return null;
        }
    }
}
