namespace Privevex.Noah.Cloud.Model
{
    /// <summary>
    /// 客户端连接状态枚举。
    /// </summary>
    public enum ConnectionStatusType
    {
        /// <summary>
        /// 连接成功。
        /// </summary>
        Connected = 1,

        /// <summary>
        /// 连接断开。
        /// </summary>
        Disconnected = 2,
    }
}
