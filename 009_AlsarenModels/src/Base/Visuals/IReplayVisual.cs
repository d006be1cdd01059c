using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Enums;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.ImageStorage;

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// 回放图像的接口.
    /// </summary>
    public interface IReplayVisual : IVisual
    {
        /// <summary>
        /// 回放图像开始运行的时间戳.
        /// </summary>
        DateTime ImageFirstRunTimestamp { get; }

        /// <summary>
        /// 复制的节源图像的接口.
        /// </summary>
        IVisual CopiedSource { get; }

        /// <summary>
        /// 用于共享Cineloop缓冲区的回放图像的ID.
        /// </summary>
        string ClipImageId { get; }

        /// <summary>
        /// 文件名.
        /// </summary>
        string ImageFilePath { get; }

        /// <summary>
        /// 复制从给定的可视化图像.
        /// </summary>
        /// <param name="source">源图像接口.</param>
        /// <param name="lastSeconds">左边的时间 <paramref name="lastSeconds"/> 将被复制.</param>
        /// <param name="copyAdorners">是否复制adorners.</param>
        void CopyRecord(IVisual source, bool lastSeconds, bool copyAdorners = false, double srcCineTime = -1);

        /// <summary>
        /// 设置图像Cine循环.
        /// </summary>
        /// <param name="id">图像的唯一ID</param>
        /// <param name="fileName">文件路径.</param>
        /// <param name="exam">相关的检查信息,可能会失败.</param>
        /// <returns>成功则为真,否则为假.</returns>
        bool SetRecord(string id, string fileName, IExamInfo exam);

        /// <summary>
        /// 更新关联的检查,当切换到一个新的检查.
        /// </summary>
        /// <param name="exam">新的检查信息.</param>
        void UpdateAssociateExam(ExamToken exam);
    }
}
