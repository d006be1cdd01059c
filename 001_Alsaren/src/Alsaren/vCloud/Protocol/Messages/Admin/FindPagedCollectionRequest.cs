/*
 * Shared base for paged search requests. The protected constructor writes the page index, size and
 * keyword into the dictionary under fixed tags. The message constructor reads them back, so
 * subclasses only add their own fields after calling it.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal abstract class FindPagedCollectionRequest : DictionaryMessage
    {
        public int PageIndex { get; }
        public int PageSize { get; }
        public string Keyword { get; }
        protected FindPagedCollectionRequest(MessageTag tag, int pageIndex, int pageSize, string keyword)
            : base(tag)
        {
            PageIndex = pageIndex;
            PageSize = pageSize;
            Keyword = keyword;
            // No range check happens here: a negative page index or a zero page size is written as
            // given.
            AddMessage(AdminTags.PageIndex, new IntegerElement(pageIndex));
            AddMessage(AdminTags.PageSize, new IntegerElement(pageSize));
            AddMessage(AdminTags.Keyword, new StringElement(keyword));
        }
        /// <summary>
        /// Runs before the subclass body, so the three paging properties are set before a subclass
        /// reads its own fields.
        /// </summary>
        protected FindPagedCollectionRequest(Message message)
            : base(message)
        {
            PageIndex = GetElement<IntegerElement>(AdminTags.PageIndex).Value;
            PageSize = GetElement<IntegerElement>(AdminTags.PageSize).Value;
            Keyword = GetElement<StringElement>(AdminTags.Keyword).Value;
        }
    }
}
