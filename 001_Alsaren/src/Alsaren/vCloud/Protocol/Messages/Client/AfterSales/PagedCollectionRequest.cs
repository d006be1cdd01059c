/*
 * Abstract base for paged list requests. A subclass passes its own tag, the page index, page size
 * and keyword are stored as elements under AfterSalesTags, and the protected message constructor
 * reads them back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal abstract class PagedCollectionRequest : DictionaryMessage 
    {
        public int PageIndex { get; }
        public int PageSize { get; }
        public string Keyword { get; }

        protected PagedCollectionRequest(MessageTag tag, int pageIndex, int pageSize, string keyword) 
            : base(tag)
        {
            // No range checks are made here, so a zero or negative page index or page size is
            // stored and sent exactly as given.
            PageIndex = pageIndex;
            PageSize = pageSize;
            Keyword = keyword;

            AddMessage(AfterSalesTags.PageIndex, new IntegerElement(pageIndex));
            AddMessage(AfterSalesTags.PageSize, new IntegerElement(pageSize));
            AddMessage(AfterSalesTags.Keyword, new StringElement(keyword));
        }

        protected PagedCollectionRequest(Message message)
            : base(message)
        {
            PageIndex = GetElement<IntegerElement>(AfterSalesTags.PageIndex).Value;
            PageSize = GetElement<IntegerElement>(AfterSalesTags.PageSize).Value;
            Keyword = GetElement<StringElement>(AfterSalesTags.Keyword).Value;
        }
    }
}
