namespace Alsaren.IUS.Common.Log
{

    /// <summary>
    /// 日志级别定义
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Info级别
        /// </summary>
        Info = 0,

        /// <summary>
        /// 警告级别
        /// </summary>
        Warn,

        /// <summary>
        /// 错误级别
        /// </summary>
        Error,

        /// <summary>
        /// 详细信息级别
        /// </summary>
        Verbose,

        /// <summary>
        /// 调试级别
        /// </summary>
        Debug
    }
}
