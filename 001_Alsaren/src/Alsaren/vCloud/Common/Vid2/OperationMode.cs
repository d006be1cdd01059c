namespace Alsaren.vCloud.Common.Vid2
{
    /// <summary>
    /// Open为处理Create已经生成的Vid文件.
    /// </summary>
    public enum OperationMode
    {
        /// <summary>
        /// 默认构造器.
        /// </summary>
        Open,

        /// <summary>
        /// 负责画面输出.
        /// </summary>
        Create,

        // The export helper opens a file for writing under this name.
        Write = Create
    }
}
