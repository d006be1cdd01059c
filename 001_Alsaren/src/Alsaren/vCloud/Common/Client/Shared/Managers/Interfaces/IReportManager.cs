using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Common.Client.Shared.Managers.Report;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// 处理报告相关的业务逻辑
    /// </summary>
    public interface IReportManager : IClientManager, ILoadDataBeforeShowMainPageManager
    {
        /// <summary>
        /// 在报告列表的集合（ReportInfos）改变时触发
        /// </summary>
        event EventHandler<CollectionChangedArgs<ReportInfo>> ReportInfosCollectionChanged;

        /// <summary>
        /// 报告列表
        /// </summary>
        IEnumerable<ReportInfo> ReportInfos { get; }

        /// <summary>
        /// 报告上传管理器
        /// </summary>
        ReportUploader ReportUploader { get; }

        /// <summary>
        /// 将一个本地的修改过的报告实体（ReportInfo）转化为报告编辑器（ReportEditor）
        /// 编辑器有更多方便的添加、编辑报告的方法
        /// </summary>
        /// <param name="terminalRecordId"></param>
        /// <returns></returns>
        Task<ReportEditor> InitializeReportEditor(string terminalRecordId);

        /// <summary>
        /// 从服务器获取报告列表
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<ReportInfo>> GetServerReports(string terminalRecordId);

        /// <summary>
        /// 删除本地的报告
        /// </summary>
        /// <param name="terminalRecordId"></param>
        void DeleteLocalReports(string terminalRecordId);

        /// <summary>
        /// 删除报告上传数据
        /// </summary>
        /// <param name="terminalRecordId"></param>
        void DeleteUploadInfo(string terminalRecordId);

        /// <summary>
        /// 删除本地的单个报告
        /// </summary>
        /// <param name="reportInfo"></param>
        void DeleteLocalReport(ReportInfo reportInfo);

        /// <summary>
        /// 获取某次检查的报告实体
        /// </summary>
        /// <param name="terminalRecordId"></param>
        /// <returns></returns>
        ReportInfo GetReportInfo(string terminalRecordId);

        /// <summary>
        /// 根据报告信息下载图片到本地（如果本地没有，则去服务端下载）
        /// </summary>
        /// <param name="reportInfo"></param>
        Task DownloadReportImagesAsync(ReportInfo reportInfo);

        /// <summary>
        /// 根据报告信息下载图片到本地（有就不管，没有则去服务端下载），同步方法
        /// </summary>
        /// <param name="reportInfo"></param>
        void DownloadReportImages(ReportInfo reportInfo);

        /// <summary>
        /// 获取服务端的地址
        /// </summary>
        /// <returns></returns>
        string GetReportUrl();

        /// <summary>
        /// 清理报告缓存
        /// </summary>
        Task CleanReportCache();

        /// <summary>
        /// The report of a template report shown on the secondary screen; null when there is no report
        /// </summary>
        Alsaren.vCloud.Report.Managers.SecondaryScreensReport CreateSecondaryScreensReport(Alsaren.vCloud.Report.Models.ReportInfo reportInfo);
    }
}
