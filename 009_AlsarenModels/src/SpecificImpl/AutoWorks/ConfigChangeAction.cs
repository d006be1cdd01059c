namespace Alsaren.Models.SpecificImpl.AutoWorks
{
    /// <summary>
    /// 定义构建时,数据状态的改变
    /// </summary>
    public enum ConfigChangeAction
    {
        /// <summary>
        /// 编辑数据
        /// </summary>
        Edit,
        /// <summary>
        /// 添加数据
        /// </summary>
        Add
    }
}
