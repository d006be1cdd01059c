using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 通道消息。
    /// </summary>
    internal class ChannelMessage : DictionaryMessage
    {
        /// <summary>
        /// 编号。
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 地址。
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 通道信息。
        /// </summary>
        public ChannelDescription Description { get; set; }

        /// <summary>
        /// ChannelMessage 构造方法。
        /// </summary>
        /// <param name="id">编号。</param>
        /// <param name="url">地址。</param>
        /// <param name="description">通道信息。</param>
        public ChannelMessage(string id, string url, ChannelDescription description)
            : base(TrainingTags.ChannelMessage)
        {
            // The properties have public setters, but the encoded elements are built once here;
            // changing a property later does not change what is sent.
            Id = id;
            Url = url;
            Description = description;

            AddMessage(TrainingTags.Id, new StringElement(Id));
            AddMessage(TrainingTags.Url, new StringElement(Url));
            // The description travels as its integer value, so the enum's numeric values are part
            // of the wire format.
            AddMessage(TrainingTags.ChannelDescription, new IntegerElement((int)Description));
        }

        /// <summary>
        /// Public, unlike most sibling message-reading constructors, so it can be called without
        /// the tag check that Convert performs.
        /// </summary>
        public ChannelMessage(Message message)
            : base(message)
        {
            Id = GetElement<StringElement>(TrainingTags.Id).Value;
            Url = GetElement<StringElement>(TrainingTags.Url).Value;
            // Any integer is cast back to the enum without a range check, so an unknown value
            // becomes an unnamed ChannelDescription.
            Description = (ChannelDescription)GetElement<IntegerElement>(TrainingTags.ChannelDescription).Value;
        }

        /// <summary>
        /// 将指定的 <paramref name="message"/> 转换为 <see cref="ChannelMessage"/> 实例。
        /// </summary>
        /// <param name="message">要转换的消息对象。</param>
        /// <returns>由 <paramref name="message"/> 转换得到的 <see cref="ChannelMessage"/> 消息对象。
        /// 如果 <paramref name="message"/> 的 <see cref="Message.Tag"/> 属性
        /// 值不是 <see cref="TrainingTags.ChannelMessage"/>，或者 <paramref name="message"/> 参数的值为 <code>null</code>，则返回 <code>null</code>。</returns>
        public static ChannelMessage Convert(Message message)
        {
            // Also used as the item selector when channel lists are decoded in
            // CourseChannelMessage.
            return (message == null || message.Tag != TrainingTags.ChannelMessage ? null : new ChannelMessage(message));
        }
    }

}
