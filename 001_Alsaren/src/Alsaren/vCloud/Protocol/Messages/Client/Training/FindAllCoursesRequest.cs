using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 获取所有直播课堂请求消息。
    /// </summary>
    internal class FindAllCoursesRequest : DictionaryMessage
    {
        /// <summary>
        /// 初始化FindAllCoursesRequest实例。
        /// </summary>
        public FindAllCoursesRequest()
            :base(TrainingTags.FindAllCoursesRequest)
        {

        }

        /// <summary>
        /// There are no fields to read; the wrapped message only needs to carry the right tag.
        /// </summary>
        public FindAllCoursesRequest(Message message)
            :base(message)
        {
            
        }

        /// <summary>
        /// 将指定的 <paramref name="message"/> 转换为 <see cref="FindAllCoursesRequest"/> 实例。
        /// </summary>
        /// <param name="message">要转换的消息对象。</param>
        /// <returns>由 <paramref name="message"/> 转换得到的 <see cref="FindAllCoursesRequest"/> 消息对象。
        /// 如果 <paramref name="message"/> 的 <see cref="Message.Tag"/> 属性
        /// 值不是 <see cref="TrainingTags.FindAllCoursesRequest"/>，或者 <paramref name="message"/> 参数的值为 <code>null</code>，则返回 <code>null</code>。</returns>
        public static FindAllCoursesRequest Convert(Message message)
        {
            // The tag is the entire content of this request.
            return (message == null || message.Tag != TrainingTags.FindAllCoursesRequest ? null : new FindAllCoursesRequest(message));
        }
    }
}
