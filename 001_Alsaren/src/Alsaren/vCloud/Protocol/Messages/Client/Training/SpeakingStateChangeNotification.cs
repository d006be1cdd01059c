/*
 * Announces a student's new speaking state in a course as a message tagged
 * SpeakingStateChangeNotification, carrying the course id, the student id and the state. The
 * public constructor writes the three elements. The private constructor reads them back and is
 * reached only through Convert, which returns null for any other tag.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 学生状态发生改变通知
    /// </summary>
    internal class SpeakingStateChangeNotification : DictionaryMessage
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="studentId"></param>
        /// <param name="studentState"></param>
        public SpeakingStateChangeNotification(string courseId, string studentId, StudentState studentState) : base(TrainingTags.SpeakingStateChangeNotification)
        {
            CourseId = courseId;
            StudentId = studentId;
            StudentState = studentState;

            AddMessage(TrainingTags.CourseId, new StringElement(CourseId));
            AddMessage(TrainingTags.StudentId, new StringElement(StudentId));
            // The state is sent as its integer value; decoding casts that integer back to
            // StudentState without checking that it names a defined member.
            AddMessage(TrainingTags.StudentState, new IntegerElement((int)StudentState));
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="message"></param>
        private SpeakingStateChangeNotification(Message message) : base(message)
        {
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
            StudentId = GetElement<StringElement>(TrainingTags.StudentId).Value;
            StudentState = (StudentState) GetElement<IntegerElement>(TrainingTags.StudentState).Value;
        }

        public string CourseId { get; }

        public string StudentId { get; }

        public StudentState StudentState { get; }

        /// <summary>
        /// Checks only the tag; the elements are read in the private constructor.
        /// </summary>
        public static SpeakingStateChangeNotification Convert(Message message)
        {
            if (message.Tag != TrainingTags.SpeakingStateChangeNotification)
            {
                return null;
            }

            return new SpeakingStateChangeNotification(message);
        }
    }
}
