using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// 培训课程管理接口
    /// </summary>
    internal interface ITrainingManager : ICourseManager, ILoadDataBeforeShowMainPageManager
    {
        /// <summary>
        /// 已报名课程集合改变时触发
        /// </summary>
        event EventHandler<CollectionChangedArgs<LocalCourse>> SignedUpCourseCollectionChanged;

        /// <summary>
        /// 未开始课程集合改变时触发
        /// </summary>
        event EventHandler<CollectionChangedArgs<LocalCourse>> NotStartedCourseCollectionChanged;

        /// <summary>
        /// 海报课程集合改变时触发
        /// </summary>
        event EventHandler<CollectionChangedArgs<LocalCourse>> ShowPosterCourseCollectionChanged;

        /// <summary>
        /// When true, course updates are applied without raising the collection changed events, so
        /// views are not refreshed for each change.
        /// </summary>
        bool CourseUpdateNotNotify { get; set; }

        /// <summary>
        /// The settings of the teacher's own course live (the full-screen window reads whether new messages are noted).
        /// </summary>
        TeacherLiveSetting TeacherLive { get; }

        /// <summary>
        /// 已经报名的课程
        /// </summary>
        IEnumerable<LocalCourse> SignedUpCourses { get; }

        /// <summary>
        /// 未开始的课程
        /// </summary>
        IEnumerable<LocalCourse> NotStartedCourses { get; }

        /// <summary>
        /// 提交课程报名(异步方法)
        /// </summary>
        /// <param name="courseId"></param>
        /// <returns></returns>
        Task<CourseResult> SignUpCourseAsync(string courseId);

        /// <summary>
        /// 取消课程报名(异步方法)
        /// </summary>
        /// <param name="courseId"></param>
        /// <returns></returns>
        Task<CourseResult> CancelSignedUpCourseAsync(string courseId);

        /// <summary>
        /// 刷新已报名课程(异步方法)
        /// </summary>
        /// <returns></returns>
        Task<bool> RefreshSignedUpCoursesAsync();

        /// <summary>
        /// 刷新未开始课程(异步方法)
        /// </summary>
        /// <returns></returns>
        Task<bool> RefreshNotStartedCoursesAsync();

        /// <summary>
        /// 显示更多未开始课程(异步方法)
        /// </summary>
        /// <returns></returns>
        Task<bool> ShowMoreNotStartedCoursesAsync();

        /// <summary>
        /// 显示更多已报名课程(异步方法)
        /// </summary>
        /// <returns></returns>
        Task<bool> ShowMoreSignedUpCoursesAsync();

        /// <summary>
        /// 获取课程的直播通道信息
        /// </summary>
        /// <param name="courseId"></param>
        Task<CourseChannelData> GetCourseChannelDataAsync(string courseId);

        /// <summary>
        /// Leaves the course this client entered as its teacher, if any.
        /// </summary>
        Task TeacherLeaveCourseAsync();
    }
}
