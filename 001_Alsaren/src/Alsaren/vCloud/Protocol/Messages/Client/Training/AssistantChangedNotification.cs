/*
 * Carries a notice that a student in a course has been made an assistant or has stopped being one.
 * The public constructor keeps the course id, student id and flag as properties and writes each
 * one under its own tag. The private constructor, reached only through Convert, reads them back
 * under those same tags. Convert returns null when the message tag is not
 * AssistantChangedNotification, so callers must test for null before use.
 */
using System;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 助手数量改变提醒
    /// </summary>
    internal class AssistantChangedNotification : DictionaryMessage
    {
        /// <summary>
        /// 课程的Id
        /// </summary>
        public string CourseId { get; }

        /// <summary>
        /// 学员Id
        /// </summary>
        public string StudentId { get; }

        /// <summary>
        /// 为真则指定为助手，否则为取消助手
        /// </summary>
        public bool IsAssistant { get; }

        /// <summary>
        /// 创建一个新的实例 <see cref="AssistantChangedNotification"/>
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="studentId"></param>
        /// <param name="isAssistant"></param>
        public AssistantChangedNotification(string courseId, string studentId, bool isAssistant) : base(TrainingTags.AssistantChangedNotification)
        {
            CourseId = courseId;
            StudentId = studentId;
            IsAssistant = isAssistant;
            AddMessage(TrainingTags.CourseId, new StringElement(CourseId));
            AddMessage(TrainingTags.StudentId, new StringElement(StudentId));
            // IsAssistant true means the student was appointed and false means the role was
            // cancelled.
            AddMessage(TrainingTags.IsAssistant, new BoolElement(IsAssistant));
        }

        /// <summary>
        /// 创建一个新的实例 <see cref="AssistantChangedNotification"/>
        /// </summary>
        /// <param name="message"></param>
        private AssistantChangedNotification(Message message) : base(message)
        {
            // All three reads are unguarded, so a received message is expected to carry every tag
            // the public constructor writes.
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
            StudentId = GetElement<StringElement>(TrainingTags.StudentId).Value;
            IsAssistant = GetElement<BoolElement>(TrainingTags.IsAssistant).Value;
        }

        /// <summary>
        /// 将 <see cref="Message"/> 转换为 <seealso cref="AssistantChangedNotification"/>
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public new static AssistantChangedNotification Convert(Message message)
        {
            // A tag mismatch returns null instead of building an object from the wrong message.
            if (message.Tag != TrainingTags.AssistantChangedNotification) return null;
            return new AssistantChangedNotification(message);
        }
    }
}
