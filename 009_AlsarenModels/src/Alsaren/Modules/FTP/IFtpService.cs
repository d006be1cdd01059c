namespace Alsaren.Modules.FTP
{
    /// <summary>
    ///     FTP config 和 test service接口实现.
    /// </summary>
    public interface IFtpService
    {
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IFtpService"/> is enable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enable; otherwise, <c>false</c>.
        /// </value>
        bool Enable { get; set; }

        /// <summary>
        /// 测试FTP链接状态
        /// </summary>
        /// <param name="host">ip</param>
        /// <param name="port">端口号</param>
        /// <param name="folder">文件夹名称</param>
        /// <param name="account">账号</param>
        /// <param name="password">密码</param>
        /// <returns>返回指示值说明链接是否成功</returns>
        bool Test(string host, int port, string folder, string account, string password);

        /// <summary>
        /// 设置FTP Honsts.
        /// </summary>
        /// <param name="host">ip</param>
        /// <param name="port">端口号</param>
        /// <param name="folder">文件夹名称</param>
        /// <param name="account">账号</param>
        /// <param name="password">密码</param>
        void SetConnection(string host, int port, string folder, string account, string password);
    }
}
