using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo
{
    /// <summary>
    /// Lorvizo任务请求消息
    /// </summary>
    [Serializable]
    public class GetListRequest : DictionaryMessage
    {
        /// <summary>
        /// 搜索关键字
        /// </summary>
        public string Keyword { get; }

        /// <summary>
        /// 分页序号
        /// </summary>
        public int PageIndex { get; }

        /// <summary>
        /// 每页数量
        /// </summary>
        public int PageSize { get; }

        /// <summary>
        /// 是否加载全部数据
        /// </summary>
        public bool LoadAll { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetListRequest" /> class.
        /// </summary>
        /// <param name="pageIndex">索引。</param>
        /// <param name="pageSize">大小。</param>
        /// <param name="messageTag">消息标签</param>
        /// <param name="keyword">关键字</param>
        /// <param name="loadAll">加载全部数据</param>
        protected GetListRequest(int pageIndex, int pageSize, MessageTag messageTag, string keyword = "", bool loadAll = false) : base(
            messageTag)
        {
            // The message tag is supplied by the derived class, so every paged list request shares
            // these four fields under the same element tags.
            PageIndex = pageIndex;
            PageSize = pageSize;
            Keyword = keyword;
            LoadAll = loadAll;
            // All four elements are always written, even when loadAll is true, so the reading side
            // never has to check whether one is present. The keyword defaults to empty rather than
            // null.
            AddMessage(LorvizoTags.PageIndex, new IntegerElement(pageIndex));
            AddMessage(LorvizoTags.PageSize, new IntegerElement(pageSize));
            AddMessage(LorvizoTags.Keyword, new StringElement(keyword));
            AddMessage(LorvizoTags.LoadAll, new BoolElement(loadAll));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetListRequest"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        protected GetListRequest(Message message) : base(message)
        {
            // Requires all four tags to be present. Nothing here checks the page index or page
            // size for range, so zero or negative values pass through unchanged.
            PageIndex = GetElement<IntegerElement>(LorvizoTags.PageIndex).Value;
            PageSize = GetElement<IntegerElement>(LorvizoTags.PageSize).Value;
            Keyword = GetElement<StringElement>(LorvizoTags.Keyword).Value;
            LoadAll = GetElement<BoolElement>(LorvizoTags.LoadAll).Value;
        }
    }
}
