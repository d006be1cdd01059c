using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 进入课堂请求消息。
    /// </summary>
    internal class EnterClassRequest : DictionaryMessage
    {
        /// <summary>
        /// 直播课堂编号。
        /// </summary>
        public string CourseId { get;  }

        /// <summary>
        /// 终端账户编号。
        /// </summary>
        public string AccountId { get;  }

        /// <summary>
        /// EnterClassRequest构造方法。
        /// </summary>
        /// <param name="courseId">直播课堂编号。</param>
        /// <param name="accountId">终端账户编号。</param>
        public EnterClassRequest(string courseId, string accountId)
            :base(TrainingTags.EnterClassRequest)
        {
            // Both ids are stored and then encoded as strings under their own tags.
            CourseId = courseId;
            AccountId = accountId;

            // The decoder reads these same two tags, so a rename must be made on both sides.
            AddMessage(TrainingTags.CourseId, new StringElement(CourseId));
            AddMessage(TrainingTags.AccountId, new StringElement(AccountId));
        }

        /// <summary>
        /// Reached through Convert after the tag check; both elements must be present.
        /// </summary>
        private EnterClassRequest(Message message)
            : base(message)
        {
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
            AccountId = GetElement<StringElement>(TrainingTags.AccountId).Value;
        }

        /// <summary>
        /// 将指定的 <paramref name="message"/> 转换为 <see cref="EnterClassRequest"/> 实例。
        /// </summary>
        /// <param name="message">要转换的消息对象。</param>
        /// <returns>由 <paramref name="message"/> 转换得到的 <see cref="EnterClassRequest"/> 消息对象。
        /// 如果 <paramref name="message"/> 的 <see cref="Message.Tag"/> 属性
        /// 值不是 <see cref="TrainingTags.EnterClassRequest"/>，或者 <paramref name="message"/> 参数的值为 <code>null</code>，则返回 <code>null</code>。</returns>
        public static EnterClassRequest Convert(Message message)
        {
            // Only the tag is compared.
            return (message == null || message.Tag != TrainingTags.EnterClassRequest ? null : new EnterClassRequest(message));
        }
 
    }
}
