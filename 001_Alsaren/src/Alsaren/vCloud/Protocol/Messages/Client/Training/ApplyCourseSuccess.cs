using Alsaren.IUS.Common.Transfer;
using System;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 报名成功
    /// </summary>
    internal class ApplyCourseSuccess : DictionaryMessage
    {
        /// <summary>
        /// 报名的课程Id
        /// </summary>
        public string CourseId { get; }

        /// <summary>
        /// 课程对应会话Id
        /// </summary>
        public string ConversationId { get; }

        /// <summary>
        /// 创建一个新的实例 <see cref="ApplyCourseSuccess"/>
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="conversationId"></param>
        public ApplyCourseSuccess(string courseId, string conversationId) : base(TrainingTags.ApplyCourseSuccess)
        {
            // Pairs the course with its conversation id; both tags are required when reading.
            CourseId = courseId;
            ConversationId = conversationId;
            AddMessage(TrainingTags.CourseId, new StringElement(CourseId));
            AddMessage(TrainingTags.ConversationId, new StringElement(ConversationId));
        }

        /// <summary>
        /// 通过消息，创建一个新的实例 <see cref="ApplyCourseSuccess"/>
        /// </summary>
        /// <param name="message"></param>
        public ApplyCourseSuccess(Message message) : base(message)
        {
            // Both values are read without presence checks, so a reply missing either tag fails
            // here.
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
            ConversationId = GetElement<StringElement>(TrainingTags.ConversationId).Value;
        }

        /// <summary>
        /// 将 <see cref="Message"/> 转换为 <seealso cref="ApplyCourseSuccess"/>
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public new static ApplyCourseSuccess Convert(Message message)
        {
            // Null for any other tag.
            if (message.Tag != TrainingTags.ApplyCourseSuccess) return null;
            return new ApplyCourseSuccess(message);
        }
    }
}
