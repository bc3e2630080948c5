using NoahServerLib;
using System.ServiceModel.Channels;

namespace NoahServerCore
{
    /// <summary>
    /// Notify reaches one client; NotifyAllClients sends the same args to every client.
    /// </summary>
    public class NotificationManager
    {
        public void Notify(INoahClient noahClient, NotifyEventArgs args)
        {
        }

        public void NotifyAllClients(NotifyEventArgs args)
        {
        }
    }
}
