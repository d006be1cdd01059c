/*
 * Builds and decodes a RemoveOrganization request holding organization ids. The ids are kept in
 * Ids and written as string entries tagged OrganizationId inside a list under OrganizationIds,
 * which the private constructor reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class RemoveOrganizationRequest : DictionaryMessage
    {
        public IReadOnlyList<string> Ids { get; }

        public RemoveOrganizationRequest(string[] organizationIds)
            : base(AdminTags.RemoveOrganization)
        {
            // new List copies the array, so later changes to the caller's array do not reach Ids.
            // An empty array gives an empty list element.
            Ids = new List<string>(organizationIds);
            var organizationIdsMessage = new ListElement();
            foreach (string a in organizationIds)
            {
                organizationIdsMessage.AddMessage(AdminTags.OrganizationId, new StringElement(a));
            }
            this.AddMessage(AdminTags.OrganizationIds, organizationIdsMessage);
        }

        RemoveOrganizationRequest(Message message)
            : base(message)
        {
            Ids = new List<string>(GetElement<ListElement>(AdminTags.OrganizationIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        public static RemoveOrganizationRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.RemoveOrganization)
            {
                return null;
            }
            return new RemoveOrganizationRequest(message);
        }
    }
}
