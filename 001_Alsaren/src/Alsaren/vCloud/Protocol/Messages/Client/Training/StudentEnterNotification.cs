/*
 * Announces that a student entered a course, carrying the course id, the student id and the
 * student's name under the StudentEnterNotification tag. The public constructor writes three
 * string elements. The private constructor reads them back by the same tags, and Convert reaches
 * it only after confirming the tag, otherwise returning null.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    ///     学生进入直播通知
    /// </summary>
    internal class StudentEnterNotification : DictionaryMessage
    {
        /// <summary>
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="studentId"></param>
        /// <param name="studentName"></param>
        public StudentEnterNotification(string courseId, string studentId, string studentName)
            : base(TrainingTags.StudentEnterNotification)
        {
            CourseId = courseId;
            StudentId = studentId;
            StudentName = studentName;
            AddMessage(TrainingTags.CourseId, new StringElement(CourseId));
            AddMessage(TrainingTags.StudentId, new StringElement(StudentId));
            // The name is sent alongside the id, so a receiver gets both from this one message.
            AddMessage(TrainingTags.StudentName, new StringElement(StudentName));
        }

        /// <summary>
        /// </summary>
        /// <param name="message"></param>
        private StudentEnterNotification(Message message)
            : base(message)
        {
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
            StudentId = GetElement<StringElement>(TrainingTags.StudentId).Value;
            // All three values are read as StringElement, so the element types must match what the
            // public constructor wrote.
            StudentName = GetElement<StringElement>(TrainingTags.StudentName).Value;
        }

        public string CourseId { get; }

        public string StudentId { get; }

        public string StudentName { get; }

        /// <summary>
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static StudentEnterNotification Convert(Message message)
        {
            if (message.Tag != TrainingTags.StudentEnterNotification)
            {
                return null;
            }

            return new StudentEnterNotification(message);
        }
    }
}
