namespace Privevex.Noah.Cloud.Model
{
    /// <summary>
    /// 配置状态枚举。
    /// </summary>
    public enum ProvisionStatusType
    {
        /// <summary>
        /// 未知。
        /// </summary>
        Unknown = 1,

        /// <summary>
        /// 激活中。
        /// </summary>
        Activating = 2,

        /// <summary>
        /// 激活。
        /// </summary>
        Active = 3,

        /// <summary>
        /// 已过期。
        /// </summary>
        Expired = 4,
    }
}
