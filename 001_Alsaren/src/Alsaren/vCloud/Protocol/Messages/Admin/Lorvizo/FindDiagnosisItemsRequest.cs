/*
 * Builds and reads back a paged search for the diagnosis items of one admin, with a flag asking
 * for all data. The paging values are passed to the FindPagedCollectionRequest base, and Convert
 * accepts only AdminTags.FindDiagnosisItems.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    internal class FindDiagnosisItemsRequest : FindPagedCollectionRequest
    {
        public string AdminId { get; }
        /// <summary>
        /// 是否加载全部数据
        /// </summary>
        public bool LoadAll { get; }

        /// <summary>
        /// The parameters come in a different order from the base constructor: admin id and keyword
        /// first, then page index and page size. Callers must follow this order, not the base one.
        /// </summary>
        public FindDiagnosisItemsRequest(string adminId, string keyword, int pageIndex, int pageSize, bool loadAll)
            : base(AdminTags.FindDiagnosisItems, pageIndex, pageSize, keyword)
        {
            AdminId = adminId;
            // Stored under AdminTags.AdminId, while LoadAll uses LorvizoTags.
            AddMessage(AdminTags.AdminId, new StringElement(adminId));
            LoadAll = loadAll;
            AddMessage(LorvizoTags.LoadAll, new BoolElement(loadAll));
        }

        private FindDiagnosisItemsRequest(Message message)
            : base(message)
        {
            AdminId = GetElement<StringElement>(AdminTags.AdminId).Value;
            LoadAll = GetElement<BoolElement>(LorvizoTags.LoadAll).Value;
        }

        public static FindDiagnosisItemsRequest Convert(Message message)
        {
            if (message.Tag == AdminTags.FindDiagnosisItems)
            {
                return new FindDiagnosisItemsRequest(message);
            }

            return null;
        }
    }
}
