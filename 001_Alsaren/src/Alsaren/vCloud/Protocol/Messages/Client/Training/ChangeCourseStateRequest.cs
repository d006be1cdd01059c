using Alsaren.IUS.Common.Transfer;
using System;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 修改课程状态的请求
    /// </summary>
    internal class ChangeCourseStateRequest : DictionaryMessage
    {
        /// <summary>
        /// 修改状态的课程Id
        /// </summary>
        public string CourseId { get; }

        /// <summary>
        /// 课程状态
        /// </summary>
        public CourseState State { get; }

        /// <summary>
        /// 创建一个新的实例 <see cref="ChangeCourseStateRequest"/>
        /// </summary>
        /// <param name="courseId">修改状态的课程Id</param>
        /// <param name="state">状态</param>
        public ChangeCourseStateRequest(string courseId, CourseState state)
            : base(TrainingTags.ChangeCourseStateRequest)
        {
            // The state is sent as its integer value, so the CourseState numbering is part of the
            // wire format.
            CourseId = courseId;
            State = state;
            AddMessage(TrainingTags.CourseId, new StringElement(courseId));
            AddMessage(TrainingTags.State, new IntegerElement((int)State));
        }

        /// <summary>
        /// 通过消息，创建一个新的实例 <see cref="ChangeCourseStateRequest"/>
        /// </summary>
        /// <param name="message"></param>
        public ChangeCourseStateRequest(Message message) : base(message)
        {
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
            // The integer is cast back without range checking.
            State = (CourseState)GetElement<IntegerElement>(TrainingTags.State).Value;
        }

        /// <summary>
        /// 将 <see cref="Message"/> 转换为 <seealso cref="ChangeCourseStateRequest"/>
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public new static ChangeCourseStateRequest Convert(Message message)
        {
            // Null for any other tag.
            if (message.Tag != TrainingTags.ChangeCourseStateRequest) return null;
            return new ChangeCourseStateRequest(message);
        }
    }
}
