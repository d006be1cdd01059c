/*
 * Carries a request that names a course and a student, and says whether that student is appointed
 * as assistant or removed from the role. The public constructor stores the three values and writes
 * each one under its own tag. The private constructor, reachable only through Convert, reads them
 * back under the same three tags, so the writing side and the reading side must change together
 * whenever a field is added. Convert returns null for any message whose tag is not
 * AppointOrCancelAssistantRequest.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 指定或者取消学员为助手
    /// </summary>
    internal class AppointOrCancelAssistantRequest : DictionaryMessage
    {
        /// <summary>
        /// 课程Id
        /// </summary>
        public string CourseId { get; }

        /// <summary>
        /// 学员Id
        /// </summary>
        public string AssistantId { get; }

        /// <summary>
        /// 是否为指定
        /// </summary>
        public bool IsAppoint { get; }

        /// <summary>
        /// 创建一个新的实例 <see cref="AppointOrCancelAssistantRequest"/>
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="assistantId"></param>
        /// <param name="isAppoint"></param>
        public AppointOrCancelAssistantRequest(string courseId, string assistantId, bool isAppoint) : base(TrainingTags.AppointOrCancelAssistantRequest)
        {
            CourseId = courseId;
            AssistantId = assistantId;
            IsAppoint = isAppoint;
            AddMessage(TrainingTags.CourseId, new StringElement(CourseId));
            AddMessage(TrainingTags.AssistantId, new StringElement(AssistantId));
            // True means appoint and false means cancel; the flag travels as a BoolElement.
            AddMessage(TrainingTags.IsAppoint, new BoolElement(IsAppoint));
        }

        /// <summary>
        /// 通过消息，创建一个新的实例<see cref="AppointOrCancelAssistantRequest"/>
        /// </summary>
        /// <param name="message"></param>
        private AppointOrCancelAssistantRequest(Message message) : base(message)
        {
            // None of these reads is guarded by HasTag, unlike the optional fields in
            // WorkOrderPatientMessage, so all three tags are expected to be present.
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
            AssistantId = GetElement<StringElement>(TrainingTags.AssistantId).Value;
            IsAppoint = GetElement<BoolElement>(TrainingTags.IsAppoint).Value;
        }

        /// <summary>
        /// 将 <see cref="Message"/> 转换为 <seealso cref="AppointOrCancelAssistantRequest"/>
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static new AppointOrCancelAssistantRequest Convert(Message message)
        {
            // The tag is checked before the private constructor runs, which keeps element reads
            // off unrelated messages.
            if (message.Tag != TrainingTags.AppointOrCancelAssistantRequest) return null;
            return new AppointOrCancelAssistantRequest(message);
        }
    }
}
