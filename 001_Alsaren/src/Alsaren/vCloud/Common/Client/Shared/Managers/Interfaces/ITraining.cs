using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// 提供教学以及培训课程对应API
    /// </summary>
    public interface ITraining : ICourse
    {
        /// <summary>
        /// 报名课程(异步方法)
        /// </summary>
        /// <param name="courseId"></param>
        /// <returns></returns>
        Task<CourseResult> SignUpCourseAsync(string courseId);

        /// <summary>
        /// 取消报名课程(异步方法)
        /// </summary>
        /// <param name="courseId"></param>
        /// <returns></returns>
        Task<CourseResult> CancelSignUpCourseAsync(string courseId);

        /// <summary>
        /// 加载已报名课程
        /// </summary>
        /// <returns></returns>
        Task<int> GetSignedUpCoursesAsync(int pageIndex, int pageSize);

        /// <summary>
        /// 加载未开始课程
        /// </summary>
        /// <returns></returns>
        Task<int> GetNotStartedCoursesAsync(int pageIndex, int pageSize);

        /// <summary>
        /// 转载已报名课程完成时触发
        /// </summary>
        event EventHandler<IList<LocalCourse>> SignedUpCoursesLoaded;

        /// <summary>
        /// 转载未开始课程完成时触发
        /// </summary>
        event EventHandler<IList<LocalCourse>> NotStartedCoursesLoaded;
    }
}
