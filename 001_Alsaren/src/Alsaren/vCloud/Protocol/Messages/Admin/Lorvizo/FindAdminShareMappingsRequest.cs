/*
 * Builds and reads back a paged request for admin share mappings. The paging values are handled by
 * the FindPagedCollectionRequest base, and a load-all flag is added on top.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    internal class FindAdminShareMappingsRequest : FindPagedCollectionRequest
    {
        public bool LoadAll { get; }

        public FindAdminShareMappingsRequest(int pageIndex, int pageSize, string keyword, bool loadAll)
            : base(AdminTags.FindAdminShareMappingsRequest, pageIndex, pageSize, keyword)
        {
            LoadAll = loadAll;
            // The LoadAll flag goes under LorvizoTags.LoadAll, and the reading constructor reads
            // it from the same tag.
            AddMessage(LorvizoTags.LoadAll, new BoolElement(loadAll));
        }

        /// <summary>
        /// Unlike the private reading constructors of its sibling types, this one is public, so
        /// calling it directly skips the tag check that Convert makes before reading.
        /// </summary>
        public FindAdminShareMappingsRequest(Message message)
            : base(message)
        {
            LoadAll = GetElement<BoolElement>(LorvizoTags.LoadAll).Value;
        }

        public static FindAdminShareMappingsRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.FindAdminShareMappingsRequest)
                return null;

            return new FindAdminShareMappingsRequest(message);
        }
    }
}
