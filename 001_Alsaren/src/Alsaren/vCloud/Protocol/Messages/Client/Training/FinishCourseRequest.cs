/*
 * Carries one course id in a message tagged FinishCourseRequest. The first constructor writes it
 * as a string element under CourseId. The second reads it back and, being public, can be called
 * without the tag check that Convert performs before delegating to it.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    ///     结束课程
    /// </summary>
    internal class FinishCourseRequest : DictionaryMessage
    {
        /// <summary>
        /// </summary>
        /// <param name="courseId"></param>
        public FinishCourseRequest(string courseId)
            : base(TrainingTags.FinishCourseRequest)
        {
            CourseId = courseId;
            AddMessage(TrainingTags.CourseId, new StringElement(CourseId));
        }

        /// <summary>
        /// </summary>
        /// <param name="message"></param>
        public FinishCourseRequest(Message message)
            : base(message)
        {
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
        }
        
        public string CourseId { get; }
   
        /// <summary>
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static FinishCourseRequest Convert(Message message)
        {
            // Returns null instead of throwing when the tag is different.
            if (message.Tag != TrainingTags.FinishCourseRequest)
            {
                return null;
            }

            return new FinishCourseRequest(message);
        }
    }
}
