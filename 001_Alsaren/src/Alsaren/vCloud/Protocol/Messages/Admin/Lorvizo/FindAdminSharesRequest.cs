/*
 * Builds and reads back a paged request for the shares made by one admin. Page index, page size
 * and keyword go to the FindPagedCollectionRequest base, and the sharing admin's id is stored
 * under AdminTags.ShareAdminId for both writing and reading. Convert returns null for any tag
 * other than AdminTags.FindAdminSharesRequest.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    internal class FindAdminSharesRequest : FindPagedCollectionRequest
    {
        public string ShareAdminId { get;}

        public FindAdminSharesRequest(int pageIndex, int pageSize, string keyword, string shareAdminId)
            : base(AdminTags.FindAdminSharesRequest, pageIndex, pageSize, keyword)
        {
            ShareAdminId = shareAdminId;
            AddMessage(AdminTags.ShareAdminId, new StringElement(shareAdminId));
        }

        private FindAdminSharesRequest(Message message)
            : base(message)
        {
            ShareAdminId = GetElement<StringElement>(AdminTags.ShareAdminId).Value;
        }

        public static FindAdminSharesRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.FindAdminSharesRequest)
                return null;

            return new FindAdminSharesRequest(message);
        }
    }
}
