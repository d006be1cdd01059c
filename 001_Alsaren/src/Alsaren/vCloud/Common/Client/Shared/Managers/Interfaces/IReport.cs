using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// 处理报告相关
    /// </summary>
    public interface IReport : IFeature
    {
        /// <summary>
        /// 通过reportId下载报告
        /// </summary>
        /// <param name="reportId"></param>
        /// <returns></returns>
        ReportInfo DownloadReportById(string reportId);

        /// <summary>
        /// 通过reportId异步下载报告
        /// </summary>
        /// <param name="reportId"></param>
        /// <returns></returns>
        Task<ReportInfo> DownloadReportByIdAsync(string reportId);

        /// <summary>
        /// 通过PINcode同步下载报告
        /// </summary>
        /// <param name="downloadCode"></param>
        /// <returns></returns>
        ReportInfo DownloadReportByCode(string downloadCode);

        /// <summary>
        /// 通过PINcode异步下载报告
        /// </summary>
        /// <param name="downloadCode"></param>
        /// <returns></returns>
        Task<ReportInfo> DownloadReportByCodeAsync(string downloadCode);

        /// <summary>
        /// 同步存储文件
        /// </summary>
        /// <param name="imageBytes"></param>
        /// <returns>返回文件key值</returns>
        string StoreFile(byte[] imageBytes);

        /// <summary>
        /// 异步存储文件
        /// </summary>
        /// <param name="imageBytes"></param>
        /// <returns>返回文件key值</returns>
        Task<string> StoreFileAsync(byte[] imageBytes);

        /// <summary>
        /// 同步添加一份报告
        /// </summary>
        /// <param name="terminalRecordId"></param>
        /// <param name="reportInfo"></param>
        /// <returns></returns>
        string AddReport(string terminalRecordId, ReportInfo reportInfo);

        /// <summary>
        /// 异步添加一份报告
        /// </summary>
        /// <param name="terminalRecordId"></param>
        /// <param name="reportInfo"></param>
        /// <returns></returns>
        Task<string> AddReportAsync(string terminalRecordId, ReportInfo reportInfo);

        /// <summary>
        /// 同步更新一份报告
        /// </summary>
        /// <param name="terminalRecordId"></param>
        /// <param name="reportInfo"></param>
        /// <returns></returns>
        string UpdateReport(string terminalRecordId, ReportInfo reportInfo);

        /// <summary>
        /// 异步更新一份报告
        /// </summary>
        /// <param name="terminalRecordId"></param>
        /// <param name="reportInfo"></param>
        /// <returns></returns>
        Task<string> UpdateReportAsync(string terminalRecordId, ReportInfo reportInfo);

        /// <summary>
        /// 同步获取报告
        /// </summary>
        /// <param name="terminalRecordId"></param>
        /// <returns></returns>
        IEnumerable<ReportInfo> GetReports(string terminalRecordId);

        /// <summary>
        /// 异步获取报告
        /// </summary>
        /// <param name="terminalRecordId"></param>
        /// <returns></returns>
        Task<IEnumerable<ReportInfo>> GetReportsAsync(string terminalRecordId);

        /// <summary>
        /// 同步下载报告文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        byte[] GetFile(string fileName);

        /// <summary>
        /// 异步下载报告文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        Task<byte[]> GetFileAsync(string fileName);

        /// <summary>
        /// 获取服务地址
        /// </summary>
        /// <returns></returns>
        string GetReportUrl();
    }
}
