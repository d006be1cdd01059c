using Alsaren.IUS.Common.Transfer;
using System;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 请求报名培训
    /// </summary>
    internal class ApplyCourseRequest : DictionaryMessage
    {
        /// <summary>
        /// 需要报名的 培训课程 
        /// </summary>
        public CourseMessage Course { get; }

        /// <summary>
        /// 创建一个新的实例 <see cref="ApplyCourseRequest"/>
        /// </summary>
        /// <param name="course">需要报名的培训课程</param>
        public ApplyCourseRequest(CourseMessage course) : base(TrainingTags.ApplyCourseRequest)
        {
            Course = course;
            // The course is added under its own tag, which the message constructor reads as
            // TrainingTags.CourseMessage.
            AddMessage(Course);
        }

        /// <summary>
        /// 通过消息，创建一个新的实例 <see cref="ApplyCourseRequest"/>
        /// </summary>
        /// <param name="message"></param>
        public ApplyCourseRequest(Message message) : base(message)
        {
            // Course is null when the stored message does not carry the CourseMessage tag.
            Course = CourseMessage.Convert(GetMessage(TrainingTags.CourseMessage));
        }

        /// <summary>
        /// 将 <see cref="Message"/> 转换为 <seealso cref="ApplyCourseRequest"/>
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public new static ApplyCourseRequest Convert(Message message)
        {
            // Null for any other tag.
            if (message.Tag != TrainingTags.ApplyCourseRequest) return null;
            return new ApplyCourseRequest(message);
        }
    }
}
