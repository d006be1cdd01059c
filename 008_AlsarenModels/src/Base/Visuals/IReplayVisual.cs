/*
 * Extends IVisual for playback and is created by IScanImage.CreateReplayVisual. A record is
 * assigned either by SetRecord, which takes a clip id, file path and exam and returns a Boolean,
 * or by CopyRecord, which takes another visual. The visual exposes the clip id, file path,
 * first-run timestamp and copied source. UpdateAssociateExam takes a new exam and can force a
 * reset.
 */
using System;
using Alsaren.DataManager.Infrastructure.Records;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.Visuals
{

    public interface IReplayVisual : IVisual
    {
        DateTime ImageFirstRunTimestamp { get; }
        IVisual CopiedSource { get; }
        String ClipImageId { get; }
        String ImageFilePath { get; }

        /// <summary>
        /// copyAdorners defaults to false; lastSeconds has no default and must always be passed.
        /// </summary>
        void CopyRecord(IVisual source, Boolean lastSeconds, Boolean copyAdorners = false);

        /// <summary>
        /// 设定对应的电影及电影的相关文件的路径
        /// </summary>
        /// <param name="id">电影的Id</param>
        /// <param name="fileName">电影的文件路径</param>
        Boolean SetRecord(String id, String fileName, IExamInfo exam);

        /// <summary>
        /// 当前的ExamInfo变更后的响应操作, 一般用于更新当前视图参数中的PatientID等
        /// </summary>
        /// <param name="exam"></param>
        /// <param name="forceReset">强制重置当前为第一帧, 一般用于IE回放</param>
        void UpdateAssociateExam(IExamInfo exam, Boolean forceReset = false);
    }
}
