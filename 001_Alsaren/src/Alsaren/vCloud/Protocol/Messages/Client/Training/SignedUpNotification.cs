/*
 * Reports a change in a student's signed-up status for a course as a message tagged
 * SignedUpNotification. It carries the course id, the student id and a boolean for whether the
 * student is now signed up. The public constructor writes the three elements and the private one
 * reads them back by the same tags. Convert checks the tag before decoding, returning null
 * otherwise.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    ///     报名状态发生改变通知
    /// </summary>
    internal class SignedUpNotification : DictionaryMessage
    {
        /// <summary>
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="studentId"></param>
        /// <param name="isSignedUp"></param>
        public SignedUpNotification(string courseId, string studentId, bool isSignedUp)
            : base(TrainingTags.SignedUpNotification)
        {
            CourseId = courseId;
            StudentId = studentId;
            IsSignedUp = isSignedUp;
            AddMessage(TrainingTags.CourseId, new StringElement(CourseId));
            AddMessage(TrainingTags.StudentId, new StringElement(StudentId));
            // The flag is written as a BoolElement whatever its value, so false is sent explicitly
            // just as true is, and the decoder always expects the element.
            AddMessage(TrainingTags.IsSignedUp, new BoolElement(IsSignedUp));
        }

        /// <summary>
        /// </summary>
        /// <param name="message"></param>
        private SignedUpNotification(Message message)
            : base(message)
        {
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
            StudentId = GetElement<StringElement>(TrainingTags.StudentId).Value;
            IsSignedUp = GetElement<BoolElement>(TrainingTags.IsSignedUp).Value;
        }

        public string CourseId { get; }

        public string StudentId { get; }

        public bool IsSignedUp { get; }

        /// <summary>
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static SignedUpNotification Convert(Message message)
        {
            if (message.Tag != TrainingTags.SignedUpNotification)
            {
                return null;
            }

            return new SignedUpNotification(message);
        }
    }
}
