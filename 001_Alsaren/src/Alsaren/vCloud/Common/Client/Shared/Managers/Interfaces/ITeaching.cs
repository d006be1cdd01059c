using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// Teaching course API; paged queries return a count while the loaded courses arrive through
    /// AppliedCoursesLoaded.
    /// </summary>
    public interface ITeaching : ICourse
    {
        /// <summary>
        /// 开启一个异步任务向服务端申请操作教学课程(异步方法)
        /// </summary>
        /// <param name="course"></param>
        /// <returns></returns>
        Task<ApplyCourseResult> ApplyCourseAsync(LocalCourse course);

        /// <summary>
        /// 异步更新教学课程数据
        /// </summary>
        /// <param name="course"></param>
        /// <returns></returns>
        Task<CourseResult> UpdateCourseAsync(LocalCourse course);

        /// <summary>
        /// 更新课程状态
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        Task<CourseResult> UpdateCourseStateAsync(string courseId, CourseState state);

        /// <summary>
        /// 修改课程申请状态
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="applyState"></param>
        /// <returns></returns>
        Task<bool> UpdateCourseApplyStateAsync(string courseId, ApplyState applyState);

        /// <summary>
        /// 异步删除课程
        /// </summary>
        /// <param name="courseId"></param>
        /// <returns></returns>
        Task<CourseResult> DeleteCourseAsync(string courseId);

        /// <summary>
        /// 开启一个异步任务从服务端获取已申请的教学课程(异步方法)
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="keyWord"></param>
        /// <param name="filters"></param>
        /// <returns></returns>
        Task<int> GetAppliedCoursesAsync(int pageIndex, int pageSize,
            string keyWord, IEnumerable<CourseFilter> filters);

        /// <summary>
        /// 异步开始课程
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="courseLiveMode"></param>
        /// <returns></returns>
        Task<CourseStartedInfo> StartCourseAsync(string courseId, ChannelDescription courseLiveMode);

        /// <summary>
        /// 异步结束课程
        /// </summary>
        /// <param name="courseId"></param>
        /// <returns></returns>
        Task<CourseResult> FinishCourseAsync(string courseId);

        /// <summary>
        /// 指派或取消助理(异步方法)
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="assistantId"></param>
        /// <param name="isAppoint">Ture:指派</param>
        /// <returns></returns>
        Task<bool> AppointOrCancelAssistantAsync(string courseId, string assistantId, bool isAppoint);

        /// <summary>
        /// 更改课程的终端(异步方法)
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="terminalId"></param>
        /// <returns></returns>
        Task<bool> ChangeTerminalAsync(string courseId, string terminalId);

        /// <summary>
        /// 退出课程
        /// </summary>
        /// <param name="courseId"></param>
        /// <returns></returns>
        Task<bool> LeaveClass(string courseId);

        /// <summary>
        /// 作为学生加入课程
        /// </summary>
        /// <param name="courseId"></param>
        /// <returns></returns>
        Task<CourseResult> SubscribeCourseAsync(string courseId);

        /// <summary>
        /// 作为学生退出课程
        /// </summary>
        /// <param name="courseId"></param>
        /// <returns></returns>
        Task<CourseResult> UnSubscribeCourseAsync(string courseId);

        /// <summary>
        /// 作为学生获取课程的直播通道信息
        /// </summary>
        /// <param name="courseId"></param>
        Task<CourseChannelData> GetCourseChannelsByStudentAsync(string courseId);

        /// <summary>
        /// 有添加课程或课程数据改变时响应
        /// </summary>
        event EventHandler<IList<LocalCourse>> AppliedCoursesLoaded;
    }
}
