/*
 * Returns one organization message nested inside the result dictionary; the receiving constructor
 * extracts and converts it back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindOrganizationResult : DictionaryMessage
    {
        public OrganizationMessage Organization { get; }
        public FindOrganizationResult(OrganizationMessage organization)
            : base(AdminTags.FindOrganizationResult)
        {
            Organization = organization;
            // Added without an explicit key, while the reading constructor looks it up under
            // AdminTags.Organization, so the nested message must land under that tag.
            AddMessage(Organization);
        }
        public FindOrganizationResult(Message message)
            : base(message)
        {
            // Convert yields null when the nested message has another tag, leaving Organization
            // null.
            Organization = OrganizationMessage.Convert(GetMessage(AdminTags.Organization));
        }
        public static FindOrganizationResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindOrganizationResult) return null;
            return new FindOrganizationResult(message);
        }
    }
}
