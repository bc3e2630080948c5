using Privevex.Noah.Cloud.Model;

namespace Privevex.Noah.Interface
{
    /// <summary>
    /// Turns the cloud's records into the public model the business manager takes.
    /// </summary>
    public static class ModelExtensions
    {
        public static Public.Model.ConnectionStatus ToPublicModel(this ConnectionStatus connectionStatus)
        {
            return new Public.Model.ConnectionStatus()
            {
                RemoteHostID = connectionStatus.RemoteHostID,
                IsConnected = connectionStatus.Status == ConnectionStatusType.Connected,
                TimeStamp = connectionStatus.TimeStamp
            };
        }
    }
}
