namespace Alsaren.Modules.FTP
{
    /// <summary>
    /// Settings contract for exporting images to an FTP server.
    /// </summary>
    public interface IFtpService
    {
        /// <summary>
        /// 使能该模块
        /// </summary>
        bool Enable { set; get; }

        /// <summary>
        /// 使用ftp客户端连接进行测试
        /// </summary>
        bool Test(bool isManualCheck);

        /// <summary>
        /// 设置ftp client连接上服务器的参数
        /// </summary>
        void SetConnection(string host, int port, string folder, string account, string password);
    }
}
