namespace Alsaren.Models.SpecificImpl.AutoWorks
{
    /// <summary>
    /// 一些触发器类型,包括几乎所有能够触发自动化工作的操作
    /// </summary>
    public enum AutoTriggerType
    {
        /// <summary>
        /// 无
        /// </summary>
        None,
        /// <summary>
        /// 手动触发
        /// </summary>
        Manual,
        /// <summary>
        /// 创建一个新的病人的触发器触发.
        /// </summary>
        NewPatient,
        /// <summary>
        /// 当评论加入时触发
        /// </summary>
        AddComment,
        /// <summary>
        /// 当添加健康状况触发
        /// </summary>
        AddBodyPattern,
        /// <summary>
        /// 当模块根据键按下时触发
        /// </summary>
        LoadModule,
        /// <summary>
        /// 当模块根据视觉按下绑定的图标时触发
        /// </summary>
        LoadMode,
        /// <summary>
        /// 当存储图片时触发.
        /// </summary>
        Store,
        /// <summary>
        /// 当结束系统操作的时候触发.
        /// </summary>
        EndExam,
    }
}
