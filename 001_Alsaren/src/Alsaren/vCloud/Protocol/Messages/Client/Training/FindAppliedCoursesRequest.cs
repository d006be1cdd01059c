using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 获取已过课堂请求消息。
    /// </summary>
    internal class FindAppliedCoursesRequest : DictionaryMessage
    {
        /// <summary>
        /// 授课教师编号。
        /// </summary>
        public string TeacherId { get; }

        /// <summary>
        /// 页码。
        /// </summary>
        public int PageIndex { get; }

        /// <summary>
        /// 每页记录数。
        /// </summary>
        public int PageSize { get; }

        /// <summary>
        /// 初始化FindAppliedCoursesRequest实例。
        /// </summary>
        /// <param name="teacherId">授课教师编号。</param>
        /// <param name="pageIndex">页码。</param>
        /// <param name="pageSize">每页记录数。</param>
        public FindAppliedCoursesRequest(string teacherId, int pageIndex, int pageSize)
            :base(TrainingTags.FindAppliedCoursesRequest)
        {
            // Each value is assigned and then encoded immediately; the three tags must match what
            // the decoder below reads.
            TeacherId = teacherId;
            AddMessage(TrainingTags.TeacherId, new StringElement(TeacherId));
            // The paging values are passed through unchanged, with no range check on the index or
            // size.
            PageIndex = pageIndex;
            AddMessage(TrainingTags.PageIndex, new IntegerElement(PageIndex));
            PageSize = pageSize;
            AddMessage(TrainingTags.PageSize, new IntegerElement(PageSize));
        }
        /// <summary>
        /// Public, so it can be called without the tag check in Convert.
        /// </summary>
        public FindAppliedCoursesRequest(Message message)
            :base(message)
        {
            TeacherId = GetElement<StringElement>(TrainingTags.TeacherId).Value;
            PageIndex = GetElement<IntegerElement>(TrainingTags.PageIndex).Value;
            PageSize = GetElement<IntegerElement>(TrainingTags.PageSize).Value;
        }

        /// <summary>
        /// 将指定的 <paramref name="message"/> 转换为 <see cref="FindAppliedCoursesRequest"/> 实例。
        /// </summary>
        /// <param name="message">要转换的消息对象。</param>
        /// <returns>由 <paramref name="message"/> 转换得到的 <see cref="FindAppliedCoursesRequest"/> 消息对象。
        /// 如果 <paramref name="message"/> 的 <see cref="Message.Tag"/> 属性
        /// 值不是 <see cref="TrainingTags.FindAppliedCoursesRequest"/>，或者 <paramref name="message"/> 参数的值为 <code>null</code>，则返回 <code>null</code>。</returns>
        public static FindAppliedCoursesRequest Convert(Message message)
        {
            // Only the tag is compared.
            return (message == null || message.Tag != TrainingTags.FindAppliedCoursesRequest ? null : new FindAppliedCoursesRequest(message));
        }
    }
}
