using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 修改培训课程名称和描述
    /// </summary>
    internal class ChangeCourseInfoRequest : DictionaryMessage
    {
        /// <summary>
        /// 需要修改的培训课程
        /// </summary>
        public CourseMessage Course { get; }

        /// <summary>
        /// 创建一个新的实例 <see cref="ChangeCourseInfoRequest"/>
        /// </summary>
        /// <param name="course"></param>
        public ChangeCourseInfoRequest(CourseMessage course)
            : base(TrainingTags.ChangeCourseInfoRequest)
        {
            // The whole course message is nested, not only the name and description.
            Course = course;
            AddMessage(Course);
        }

        /// <summary>
        /// 通过消息，创建一个新的实例<see cref="ChangeCourseInfoRequest"/>
        /// </summary>
        /// <param name="message"></param>
        public ChangeCourseInfoRequest(Message message) : base(message)
        {
            // Course is null when the nested message carries a different tag.
            Course = CourseMessage.Convert(GetMessage(TrainingTags.CourseMessage));
        }

        /// <summary>
        /// 将 <see cref="Message"/> 转换为 <seealso cref="ChangeCourseInfoRequest"/>
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public new static ChangeCourseInfoRequest Convert(Message message)
        {
            // Null for any other tag.
            if (message.Tag != TrainingTags.ChangeCourseInfoRequest) return null;
            return new ChangeCourseInfoRequest(message);
        }
    }
}
