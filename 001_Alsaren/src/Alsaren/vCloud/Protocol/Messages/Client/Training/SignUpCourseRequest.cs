/*
 * Pairs a course id with a student id in a message tagged SignUpCourseRequest. The public
 * constructor writes both as string elements under CourseId and StudentId. The private constructor
 * reads them back, and Convert reaches it only after a tag check, returning null otherwise.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    internal class SignUpCourseRequest : DictionaryMessage
    {
        /// <summary>
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="studentId"></param>
        public SignUpCourseRequest(string courseId, string studentId)
            : base(TrainingTags.SignUpCourseRequest)
        {
            CourseId = courseId;
            StudentId = studentId;

            // These elements are built from the arguments rather than the properties; both hold
            // the same strings because the properties were just assigned.
            AddMessage(TrainingTags.CourseId, new StringElement(courseId));
            AddMessage(TrainingTags.StudentId, new StringElement(studentId));
        }

        /// <summary>
        /// </summary>
        /// <param name="message"></param>
        private SignUpCourseRequest(Message message)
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
        public static SignUpCourseRequest Convert(Message message)
        {
            if (message.Tag != TrainingTags.SignUpCourseRequest)
            {
                return null;
            }

            return new SignUpCourseRequest(message);
        }
    }
}
