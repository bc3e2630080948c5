using System;

namespace NoahSystemCS_SharedLib
{
    public enum Noah4NotificationTypeEnum
    {
        Patient,
        ImportFinished
    }

    /// <summary>
    /// A change the server tells the clients of.
    /// </summary>
    [Serializable]
    public class Noah4Notification
    {
        public Noah4NotificationTypeEnum NotificationType { get; set; }
        public int PatientID { get; set; }
    }
}
