using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 老师退出培训消息
    /// </summary>
    [Serializable]
    public class TeacherHasLeftNotification : DictionaryMessage
    {
        /// <summary>
        /// 培训计划Id
        /// </summary>
        public string CourseId { get; }


        /// <summary>
        /// Initializes a new instance of the <see cref="TeacherHasLeftNotification"/> class.
        /// </summary>
        /// <param name="courseId">The course identifier.</param>
        public TeacherHasLeftNotification(string courseId) : base(TrainingTags.TeacherHasLeftNotification)
        {
            // The course id is the only payload; it is written under its own tag so the reading
            // constructor can find it.
            CourseId = courseId;
            AddMessage(TrainingTags.CourseId, new StringElement(CourseId));
        }

        private TeacherHasLeftNotification(Message message) : base(message)
        {
            // Reads the course id back; the message must carry the CourseId tag.
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
        }

        /// <summary>
        /// Converts the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>TeacherHasLeftNotification.</returns>
        public static TeacherHasLeftNotification Convert(Message message)
        {
            // A tag mismatch gives null instead of throwing.
            if (message.Tag != TrainingTags.TeacherHasLeftNotification)
                return null;
            else
                return new TeacherHasLeftNotification(message);
        }
    }
}
