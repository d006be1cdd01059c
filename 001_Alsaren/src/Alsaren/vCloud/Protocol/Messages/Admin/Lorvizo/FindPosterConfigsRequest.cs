/*
 * Requests a page of poster configs for one admin. FindPagedCollectionRequest supplies the page
 * index, page size and keyword elements, and this class adds the admin id under AdminTags.AdminId.
 * Convert rebuilds the request from a received FindPosterConfigs message.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class FindPosterConfigsRequest : FindPagedCollectionRequest
    {
        public string AdminId { get; }

        public FindPosterConfigsRequest(string adminId, int pageIndex, int pageSize, string keyword)
            : base(AdminTags.FindPosterConfigs, pageIndex, pageSize, keyword)
        {
            AdminId = adminId;
            // Runs after the base constructor has written the paging and keyword elements. The
            // decoding constructor reads this id back under the same tag.
            AddMessage(AdminTags.AdminId, new StringElement(AdminId));
        }

        private FindPosterConfigsRequest(Message message) : base(message)
        {
            AdminId = GetElement<StringElement>(AdminTags.AdminId).Value;
        }

        public new static FindPosterConfigsRequest Convert(Message message)
        {
            // Any other tag gives null.
            if (message.Tag != AdminTags.FindPosterConfigs) return null;
            return new FindPosterConfigsRequest(message);
        }
    }
}
