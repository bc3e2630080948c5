using System;
using NoahServerLib;
using System.ServiceModel.Channels;

namespace NoahServerCore
{
    /// <summary>
    /// Notify reaches one client; NotifyAllClients sends the same args to every client.
    /// </summary>
    public class NotificationManager
    {
        /// <summary>
        /// The event the clients get when a client signals that a patient changed; its parameter
        /// is "patientId;cookie", the cookie of the client that changed it.
        /// </summary>
        public const int PatientUpdatedEvent = 2;

        /// <summary>
        /// The event the clients get for a notification about a patient (from a mobile app through
        /// the mobile services); its parameter is "patientId;category;message".
        /// </summary>
        public const int PatientNotificationEvent = 5;

        /// <summary>
        /// The categories a patient notification may have: the server settings' NotificationCategories.
        /// </summary>
        public static string[] NotificationCategories
        {
            get { return CoreUtil.ServerSettings.Instance.NotificationCategories; }
        }

        readonly ConnectionManager connectionManager;

        public NotificationManager(ConnectionManager connectionManager)
        {
            this.connectionManager = connectionManager;
        }

        /// <summary>
        /// A client that cannot be reached is logged and left to its ping timeout.
        /// </summary>
        public void Notify(INoahClient noahClient, NotifyEventArgs args)
        {
            try
            {
                noahClient.Notify(args);
            }
            catch (Exception ex)
            {
                NoahLogger.log.ErrorFormat("NotificationManager.Notify({0}): {1}", args.EventType, ex.Message);
            }
        }

        public void NotifyAllClients(NotifyEventArgs args)
        {
            foreach (INoahClient noahClient in connectionManager.NoahClients)
                Notify(noahClient, args);
        }
    }
}
