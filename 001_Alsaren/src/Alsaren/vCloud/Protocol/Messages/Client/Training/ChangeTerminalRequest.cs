using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 修改附主播设备信息请求消息。
    /// </summary>
    internal class ChangeTerminalRequest : DictionaryMessage
    {
        /// <summary>
        /// 直播课堂编号。
        /// </summary>
        public string CourseId { get; }

        /// <summary>
        /// 设备编号。
        /// </summary>
        public string TerminalId { get; }

        /// <summary>
        /// ChangeTerminalRequest 构造方法。
        /// </summary>
        /// <param name="courseId">直播课堂编号。</param>
        /// <param name="terminalId">设备编号。</param>
        public ChangeTerminalRequest(string courseId, string terminalId)
            : base(TrainingTags.ChangeTerminalRequest)
        {
            // Both properties are set before the elements are added, so the encoded values always
            // match what the getters return.
            CourseId = courseId;
            TerminalId = terminalId;

            // The tags written here are the same ones the message-reading constructor looks up, so
            // changing a tag on one side breaks decoding on the other.
            AddMessage(TrainingTags.CourseId, new StringElement(CourseId));
            AddMessage(TrainingTags.TerminalId, new StringElement(TerminalId));
        }

        /// <summary>
        /// Reached only through Convert, which first checks the tag; both elements must be present
        /// or GetElement cannot supply a value.
        /// </summary>
        private ChangeTerminalRequest(Message message)
            : base(message)
        {
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
            TerminalId = GetElement<StringElement>(TrainingTags.TerminalId).Value;
        }

        /// <summary>
        /// 将指定的 <paramref name="message"/> 转换为 <see cref="ChangeTerminalRequest"/> 实例。
        /// </summary>
        /// <param name="message">要转换的消息对象。</param>
        /// <returns>由 <paramref name="message"/> 转换得到的 <see cref="ChangeTerminalRequest"/> 消息对象。
        /// 如果 <paramref name="message"/> 的 <see cref="Message.Tag"/> 属性
        /// 值不是 <see cref="TrainingTags.ChangeTerminalRequest"/>，或者 <paramref name="message"/> 参数的值为 <code>null</code>，则返回 <code>null</code>。</returns>
        public static ChangeTerminalRequest Convert(Message message)
        {
            // Only the tag is checked here; the fields are read in the constructor.
            return (message == null || message.Tag != TrainingTags.ChangeTerminalRequest ? null : new ChangeTerminalRequest(message));
        }
    }
}
