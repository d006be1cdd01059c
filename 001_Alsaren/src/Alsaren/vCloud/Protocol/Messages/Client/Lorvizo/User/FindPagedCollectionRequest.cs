/*
 * Base for paged find requests. It writes a page index and a page size as integer elements under
 * the tag that a subclass supplies, and reads them back from a received message. Both constructors
 * are protected, so only subclasses create it.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.User
{
    internal class FindPagedCollectionRequest : DictionaryMessage
    {
        public int PageIndex { get;  }

        public int PageSize { get;  }

        protected FindPagedCollectionRequest(MessageTag tag,
                                             int pageIndex, int pageSize)
            : base(tag)
        {
            PageIndex = pageIndex;
            PageSize = pageSize;

            // No range check is made, so zero or negative values are written as given and are read
            // back unchanged.
            AddMessage(LorvizoTags.PageIndex, new IntegerElement(pageIndex));
            AddMessage(LorvizoTags.PageSize, new IntegerElement(pageSize));
        }

        protected FindPagedCollectionRequest(Message message) : base(message)
        {
            PageIndex = GetElement<IntegerElement>(LorvizoTags.PageIndex).Value;
            PageSize = GetElement<IntegerElement>(LorvizoTags.PageSize).Value;
        }
    }

}
