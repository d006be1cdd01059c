/*
 * Announces that a student left a course, carrying the course id and the student id under the
 * StudentLeaveNotification tag. The first constructor writes both as string elements. The second
 * reads them back and is public, so it decodes without the tag check that Convert performs before
 * calling it.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    ///     学生离开通知
    /// </summary>
    internal class StudentLeaveNotification : DictionaryMessage
    {
        /// <summary>
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="studentId"></param>
        public StudentLeaveNotification(string courseId, string studentId)
            : base(TrainingTags.StudentLeaveNotification)
        {
            CourseId = courseId;
            StudentId = studentId;
            AddMessage(TrainingTags.CourseId, new StringElement(CourseId));
            AddMessage(TrainingTags.StudentId, new StringElement(StudentId));
        }

        /// <summary>
        /// </summary>
        /// <param name="message"></param>
        public StudentLeaveNotification(Message message)
            : base(message)
        {
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
            StudentId = GetElement<StringElement>(TrainingTags.StudentId).Value;
        }

        public string CourseId { get; }

        public string StudentId { get; }

        /// <summary>
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static StudentLeaveNotification Convert(Message message)
        {
            // A different tag gives null, so callers test for it before using CourseId or
            // StudentId.
            if (message.Tag != TrainingTags.StudentLeaveNotification)
            {
                return null;
            }

            return new StudentLeaveNotification(message);
        }
    }
}
