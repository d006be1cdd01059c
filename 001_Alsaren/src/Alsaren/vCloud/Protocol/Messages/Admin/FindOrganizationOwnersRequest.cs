/*
 * Carries a request for the owners of one organization. The public constructor stores the id and
 * writes it under OrganizationId. The private constructor reads it back after Convert has matched
 * the tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindOrganizationOwnersRequest : DictionaryMessage
    {
        public string OrganizationId { get; }
        public FindOrganizationOwnersRequest(string organizationId)
           : base(AdminTags.FindOrganizationOwnersRequest)
        {
            OrganizationId = organizationId;
            AddMessage(AdminTags.OrganizationId, new StringElement(organizationId));
        }
        FindOrganizationOwnersRequest(Message message)
            : base(message)
        {
            OrganizationId = GetElement<StringElement>(AdminTags.OrganizationId).Value;
        }
        public static FindOrganizationOwnersRequest Convert(Message message)
        {
            // Returns null for a foreign tag, so callers can try several Convert methods on one
            // message.
            if (message.Tag != AdminTags.FindOrganizationOwnersRequest) return null;
            return new FindOrganizationOwnersRequest(message);
        }
    }
}
