/*
 * Builds and reads back a paged search for the diagnosis packages of one admin, with a load-all
 * flag. Page index, page size and keyword go to the FindPagedCollectionRequest base, and Convert
 * accepts only AdminTags.FindDiagnosisPackages.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    internal class FindDiagnosisPackagesRequest : FindPagedCollectionRequest
    {
        public string AdminId { get; }
        /// <summary>
        /// 是否加载全部数据
        /// </summary>
        public bool LoadAll { get; }

        /// <summary>
        /// Admin id and keyword come before page index and page size here, the reverse of the base
        /// constructor's order.
        /// </summary>
        public FindDiagnosisPackagesRequest(string adminId, string keyword, int pageIndex, int pageSize,bool loadAll)
            : base(AdminTags.FindDiagnosisPackages, pageIndex, pageSize, keyword)
        {
            AdminId = adminId;
            AddMessage(AdminTags.AdminId, new StringElement(adminId));
            LoadAll = loadAll;
            // LoadAll is taken from LorvizoTags, not AdminTags, on both the write and read
            // sides.
            AddMessage(LorvizoTags.LoadAll, new BoolElement(loadAll));
        }

        /// <summary>
        /// Protected, so code outside a subclass reads a received message into this type through
        /// Convert.
        /// </summary>
        protected FindDiagnosisPackagesRequest(Message message)
            : base(message)
        {
            AdminId = GetElement<StringElement>(AdminTags.AdminId).Value;
            LoadAll = GetElement<BoolElement>(LorvizoTags.LoadAll).Value;
        }

        public static FindDiagnosisPackagesRequest Convert(Message message)
        {
            if (message.Tag == AdminTags.FindDiagnosisPackages)
            {
                return new FindDiagnosisPackagesRequest(message);
            }

            return null;
        }
    }
}
