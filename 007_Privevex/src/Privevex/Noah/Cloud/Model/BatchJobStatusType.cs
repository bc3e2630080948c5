namespace Privevex.Noah.Cloud.Model
{
    /// <summary>
    /// 批次任务状态枚举。
    /// </summary>
    public enum BatchJobStatusType
    {
        /// <summary>
        /// 没有执行过。
        /// </summary>
        NeverExecuted = 1,

        /// <summary>
        /// 初始化。
        /// </summary>
        Initializing = 2,

        /// <summary>
        /// 运行中。
        /// </summary>
        Running = 3,

        /// <summary>
        /// 成功执行。
        /// </summary>
        Successful = 4,

        /// <summary>
        /// 执行失败。
        /// </summary>
        Failed = 5,
    }
}
