using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminalDatas;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// Exam record access and replay; each lookup comes in a blocking and an async form that
    /// callers pick by thread context.
    /// </summary>
    public interface ILorvizo : IFeature
    {
        /// <summary>
        /// 同步获取本地检查记录
        /// </summary>
        /// <param name="examRecordFilter"></param>
        /// <returns></returns>
        IEnumerable<ExamRecord> GetExamRecords(IExamRecordFilter examRecordFilter);

        /// <summary>
        /// 异步获取检查记录
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<ExamRecord>> GetExamRecordsAsync(IExamRecordFilter examRecordFilter);

        /// <summary>
        /// 获取检查记录
        /// </summary>
        /// <param name="examRecordId"></param>
        /// <returns></returns>
        ExamRecord GetExamRecord(string examRecordId);

        /// <summary>
        /// 异步获取检查记录
        /// </summary>
        /// <param name="examRecordId"></param>
        /// <returns></returns>
        Task<ExamRecord> GetExamRecordAsync(string examRecordId);

        /// <summary>
        /// 获取检查数据集
        /// </summary>
        /// <param name="examRecordId"></param>
        /// <returns></returns>
        IEnumerable<ExamData> GetExamDatas(string examRecordId);

        /// <summary>
        /// 异步获取检查数据集
        /// </summary>
        /// <param name="examRecordId"></param>
        /// <returns></returns>
        Task<IEnumerable<ExamData>> GetExamDatasAsync(string examRecordId);

        /// <summary>
        /// 从服务端获取指定文件
        /// </summary>
        /// <returns></returns>
        IEnumerable<byte[]> GetFiles(IEnumerable<string> fileNames,
                                        CancellationTokenSource cancelTokenSource = null,
                                        int timeout = 0);

        /// <summary>
        /// 建立回放的通道
        /// </summary>
        /// <param name="examData"></param>
        /// <param name="imageQuality"></param>
        /// <param name="cacheFolder">缓存文件夹（可为空），为空则使用系统缓存路径</param>
        /// <returns></returns>
        IDisplayChannel CreateDisplayChannel(ExamData examData, ImageQuality imageQuality, string cacheFolder);

        /// <summary>
        /// 建立回放的通道
        /// </summary>
        /// <param name="examData"></param>
        /// <param name="imageQuality"></param>
        /// <param name="cacheFolder">缓存文件夹（可为空），为空则使用系统缓存路径</param>
        /// <returns></returns>
        Task<IDisplayChannel> CreateDisplayChannelAsync(ExamData examData, ImageQuality imageQuality, string cacheFolder);

        /// <summary>
        /// 检查检查记录是否已完成
        /// </summary>
        /// <param name="examRecordId"></param>
        /// <returns></returns>
        Task<bool> CheckRecordFinishedOrNotAsync(string examRecordId);

        /// <summary>
        /// 完成检查
        /// </summary>
        /// <param name="examRecordId"></param>
        /// <returns></returns>
        Task FinishExamRecordAsync(string examRecordId);

        /// <summary>
        /// 复勘
        /// </summary>
        /// <param name="examRecordId"></param>
        /// <returns></returns>
        Task RecoverFinishedExamRecordAsync(string examRecordId);

        /// <summary>
        /// 添加检查数据的评论
        /// </summary>
        /// <param name="examDataId"></param>
        /// <param name="score">评分</param>
        /// <param name="comment">评论内容</param>
        /// <returns></returns>
        Task<ExamDataComment> AddExamDataCommentAsync(string examDataId, double score, string comment);

        /// <summary>
        /// 修改评论
        /// </summary>
        /// <param name="examDataCommentId"></param>
        /// <param name="score">评分</param>
        /// <param name="comment">评论内容</param>
        /// <returns></returns>
        Task<DateTime> UpdateExamDataCommentAsync(string examDataCommentId, double score, string comment);

        /// <summary>
        /// 删除评论
        /// </summary>
        /// <param name="examDataCommentId"></param>
        /// <returns></returns>
        Task DeleteExamDataCommentAsync(string examDataCommentId);

        // Image quality reviews: no protocol message carries them, the client keeps them itself.
        event EventHandler IfShowTextBoxHandler;

        event EventHandler LoadOpinionIntoTextboxHandler;

        event EventHandler OnDeleteQC;

        /// <summary>
        /// Visibility of the review page's input area ("Visible" or "Collapsed"); setting it raises IfShowTextBoxHandler.
        /// </summary>
        string IfShowTextBox { get; set; }

        /// <summary>
        /// True while the current account's own review is loaded for editing: a submit edits it instead of adding one.
        /// </summary>
        bool LoadOpinionIntoTextbox { get; set; }

        string SelectedImgId { get; set; }

        GetQCDataByIdResult GetQualityControlDatasById(string imageId);

        Task<bool> AddQC(string imageId, string accountId, string opinion, List<QualityControlScoreItemClientMessage> scoreItems);

        Task<bool> EditQC(string imageId, string accountId, string opinion, List<QualityControlScoreItemClientMessage> scoreItems);

        bool IfCurrenntAccountHasQualityControlJurisdiction();

        /// <summary>
        /// The reviews of a report, kept under the report's id as an image's are under the image's.
        /// </summary>
        Task<GetQCDataByIdResult> ReportGetQualityControlDatasById(string reportId);

        /// <summary>
        /// The reports of an exam record that hold reviews.
        /// </summary>
        GetAllQCInfosOfReportResult GetAllQCInfosOfReportByRecordId(string recordId);
    }
}
