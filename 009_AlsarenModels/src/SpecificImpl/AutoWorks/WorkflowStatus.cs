namespace Alsaren.Models.SpecificImpl.AutoWorks
{
    /// <summary>
    /// 工作流状态枚举
    /// </summary>
    public enum WorkflowStatus
    {
        /// <summary>
        /// 闲置
        /// </summary>
        Idle,
        /// <summary>
        /// 运行中
        /// </summary>
        Running,
        /// <summary>
        /// 暂停
        /// </summary>
        Pause,
        /// <summary>
        /// 终止
        /// </summary>
        Terminated,
        /// <summary>
        /// 完成
        /// </summary>
        Finished
    }
}
