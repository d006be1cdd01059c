/*
 * Builds and reads back a paged request for the shares received by one admin. Page index, page
 * size and keyword go to the FindPagedCollectionRequest base along with the request tag; the
 * receiving admin's id and the load-all flag are added on top. Convert yields the read-side object
 * only for AdminTags.FindAdminReceivesRequest and null otherwise.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    internal class FindAdminReceivesRequest : FindPagedCollectionRequest
    {
        public string ReceiveAdminId { get; }
        /// <summary>
        /// 是否加载全部数据
        /// </summary>
        public bool LoadAll { get; }

        public FindAdminReceivesRequest(int pageIndex, int pageSize, string keyword, string adminId, bool loadAll)
            : base(AdminTags.FindAdminReceivesRequest, pageIndex, pageSize, keyword)
        {
            ReceiveAdminId = adminId;
            // The admin id goes under AdminTags.ReceiveAdminId, and the reading constructor looks
            // it up under that same tag.
            AddMessage(AdminTags.ReceiveAdminId, new StringElement(adminId));
            LoadAll = loadAll;
            // The LoadAll flag uses LorvizoTags, not AdminTags. Readers must look it up under
            // that tag set.
            AddMessage(LorvizoTags.LoadAll, new BoolElement(loadAll));
        }

        private FindAdminReceivesRequest(Message message)
            : base(message)
        {
            ReceiveAdminId = GetElement<StringElement>(AdminTags.ReceiveAdminId).Value;
            LoadAll = GetElement<BoolElement>(LorvizoTags.LoadAll).Value;
        }

        public static FindAdminReceivesRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.FindAdminReceivesRequest)
                return null;

            return new FindAdminReceivesRequest(message);
        }
    }
}
