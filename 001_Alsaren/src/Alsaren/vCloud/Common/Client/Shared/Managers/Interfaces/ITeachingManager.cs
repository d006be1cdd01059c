using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// 教学课程管理
    /// </summary>
    internal interface ITeachingManager : ICourseManager, ILoadDataBeforeShowMainPageManager
    {
        /// <summary>
        /// 已申请教学课程集合改变时触发
        /// </summary>
        event EventHandler<CollectionChangedArgs<LocalCourse>> AppliedCourseCollectionChanged;

        /// <summary>
        /// 已经申请的教学课程 
        /// </summary>
        IList<LocalCourse> AppliedCourses { get; }

        /// <summary>
        /// 提出课程申请(异步方法)
        /// </summary>
        /// <param name="localCourse"></param>
        /// <returns></returns>
        Task<CourseResult> ApplyCourseAsync(LocalCourse localCourse);

        /// <summary>
        /// 取消课程申请(异步方法)
        /// </summary>
        /// <param name="courseId"></param>
        /// <returns></returns>
        Task<CourseResult> CancelAppliedCourseAsync(string courseId);

        /// <summary>
        /// 异步更新教学课程
        /// </summary>
        /// <param name="localCourse"></param>
        Task<CourseResult> UpdateCourseAsync(LocalCourse localCourse);

        /// <summary>
        /// 删除教学课程(异步方法)
        /// </summary>
        /// <returns></returns>
        Task<CourseResult> DeleteCourseAsync(string courseId);

        /// <summary>
        /// 刷新已申请的课程
        /// </summary>
        /// <returns></returns>
        Task<bool> RefreshAppliedCoursesAsync(string keyWord, IEnumerable<CourseFilter> filters);

        /// <summary>
        /// 显示更多已申请的课程
        /// </summary>
        /// <returns></returns>
        Task<bool> ShowMoreAppliedCourseAsync(string keyWord, IEnumerable<CourseFilter> filters);

        /// <summary>
        /// 异步开始教学课程 
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="courseLiveMode"></param>
        Task<CourseStartedInfo> StartCourseAsync(string courseId, ChannelDescription courseLiveMode);

        /// <summary>
        /// 异步结束教学课程
        /// </summary>
        /// <param name="courseId"></param>
        Task<CourseResult> FinishCourseAsync(string courseId);

        /// <summary>
        /// 指派助理
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="assistantId"></param>
        /// <param name="isAppoint">Ture:指派</param>
        /// <returns></returns>
        Task<bool> AppointOrCancelAssistantAsync(string courseId, string assistantId, bool isAppoint);

        /// <summary>
        /// 更改教学课程的通道
        /// </summary>
        /// <param name="terminalId"></param>
        /// <returns></returns>
        Task<bool> ChangeTerminalAsync(string terminalId);

        /// <summary>
        /// 重试设备连接
        /// </summary>
        /// <returns></returns>
        Task<bool> RetryTerminal();

        /// <summary>
        /// 设备切换
        /// </summary>
        /// <param name="pushConfiguration">mediaServer Start</param>
        /// <param name="url"></param>
        /// <returns></returns>
        Task SwitchLiveDeviceAsync(PushConfiguration pushConfiguration, string url);

        /// <summary>
        /// 退出课程
        /// </summary>
        /// <param name="courseId"></param>
        /// <returns></returns>
        void LeaveClass(string courseId);

        /// <summary>
        /// 作为学生订阅课程
        /// </summary>
        /// <param name="courseId"></param>
        /// <returns></returns>
        Task<CourseResult> SubscribeCourseAsync(string courseId);

        /// <summary>
        /// 作为学生取消订阅课程
        /// </summary>
        /// <param name="courseId"></param>
        /// <returns></returns>
        Task<CourseResult> UnSubscribeCourseAsync(string courseId);

        /// <summary>
        /// 获取课程的直播通道信息
        /// </summary>
        /// <param name="courseId"></param>
        Task<CourseChannelData> GetCourseChannelDataAsync(string courseId);

        /// <summary>
        /// 作为学生获取课程的直播通道信息
        /// </summary>
        /// <param name="courseId"></param>
        Task<CourseChannelData> GetCourseChannelDataByStudentAsync(string courseId);

        /// <summary>
        /// 停止推流
        /// </summary>
        void StopPusher();

        /// <summary>
        /// Counts a view of a training video by the user (no server message: kept on this client).
        /// </summary>
        Task BrowsedVideo(string videoId, string userId);

        /// <summary>
        /// Marks a training video as watched to its end by the user (no server message: kept on this
        /// client); true once it is marked.
        /// </summary>
        Task<bool> AddFinishedVideoUserId(string userId, string videoId);
    }
}
