using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo
{
    /// <summary>
    /// Lorvizo获取任务成功返回消息
    /// </summary>
    [Serializable]
    public class GetListSuccess : DictionaryMessage
    {
        /// <summary>
        /// 总数
        /// </summary>
        public int TotalCount { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetListSuccess" /> class.
        /// </summary>
        /// <param name="totalCount">总数</param>
        /// <param name="tag">标签</param>
        public GetListSuccess(int totalCount, MessageTag tag) : base(tag)
        {
            // TotalCount is the full number of matching items, not the size of one page. The
            // message tag comes from the caller, so each list response type picks its own.
            TotalCount = totalCount;
            AddMessage(LorvizoTags.TotalCount, new IntegerElement(totalCount));
        }

        /// <summary>
        /// <see cref="GetListSuccess"/> class.
        /// </summary>
        /// <param name="message">消息</param>
        public GetListSuccess(Message message) : base(message)
        {
            // Reads the total back; the TotalCount tag must be present.
            TotalCount = GetElement<IntegerElement>(LorvizoTags.TotalCount).Value;
        }
    }
}
