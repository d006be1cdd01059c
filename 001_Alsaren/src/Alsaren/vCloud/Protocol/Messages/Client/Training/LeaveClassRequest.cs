/*
 * Carries a course id in a message tagged LeaveClassRequest. It is written as a string element
 * under CourseId and read back by the private constructor, which only Convert calls after
 * confirming the tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 离开课程请求
    /// </summary>
    internal class LeaveClassRequest : DictionaryMessage
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="courseId"></param>
        public LeaveClassRequest(string courseId) : base(TrainingTags.LeaveClassRequest)
        {
            CourseId = courseId;
            // The property is set first and the element is built from it, so both hold the same
            // string.
            AddMessage(TrainingTags.CourseId, new StringElement(CourseId));
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="message"></param>
        private LeaveClassRequest(Message message) : base(message)
        {
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
        }

        public string CourseId { get; }

        /// <summary>
        /// 报文转换
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static LeaveClassRequest Convert(Message message)
        {
            // Any other tag yields null, so callers must handle a null result before reading
            // CourseId.
            if (message.Tag != TrainingTags.LeaveClassRequest)
            {
                return null;
            }

            return new LeaveClassRequest(message);
        }
    }
}
