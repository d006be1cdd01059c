/*
 * Replaces the set of diagnosis package Ids assigned to an organization. The sending constructor
 * records the organization Id and a copied list of package Ids, and packs the Ids into a
 * ListElement under AdminTags.DiagnosisPackageIds; the message constructor rebuilds both from
 * those tags.
 */
using Alsaren.IUS.Common.Transfer;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class ModifyOrganizationPackagesRequest : DictionaryMessage
    {
        /// <summary>
        /// 获取组织 Id
        /// </summary>
        public string OrganizationId { get; private set; }

        /// <summary>
        /// 获取送检套餐 Id 列表
        /// </summary>
        public IReadOnlyList<string> PackageIds { get; set; }

        /// <summary>
        /// 实例化一个修改组织送检套餐请求
        /// </summary>
        /// <param name="adminId">组织 Id</param>
        /// <param name="packageIds">送检套餐 Id 列表</param>
        public ModifyOrganizationPackagesRequest(string adminId, string[] packageIds) : base(AdminTags.ModifyOrganizationPackages)
        {
            OrganizationId = adminId;
            AddMessage(AdminTags.OrganizationId, new StringElement(adminId));
            // Copies the array into a new list, so later changes to the caller's array do not
            // reach PackageIds; a null array throws ArgumentNullException here, before any Id is
            // packed.
            PackageIds = new List<string>(packageIds);
            var list = new ListElement();
            packageIds.ToList().ForEach(id => list.AddMessage(AdminTags.DiagnosisPackageId, new StringElement(id)));
            AddMessage(AdminTags.DiagnosisPackageIds, list);
        }

        private ModifyOrganizationPackagesRequest(Message message) : base(message)
        {
            OrganizationId = GetElement<StringElement>(AdminTags.OrganizationId).Value;
            // Casts each list item's Element to StringElement and keeps the order, so Ids sent as
            // { "p1", "p2" } read back as { "p1", "p2" }.
            PackageIds = new List<string>(GetElement<ListElement>(AdminTags.DiagnosisPackageIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }
        
        public new static ModifyOrganizationPackagesRequest Convert(Message message)
        {
            return message.Tag != AdminTags.ModifyOrganizationPackages ? null : new ModifyOrganizationPackagesRequest(message);
        }
    }
}
