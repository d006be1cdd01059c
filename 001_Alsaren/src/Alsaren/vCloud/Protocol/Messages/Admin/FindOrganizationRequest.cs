/*
 * Requests a single organization by id, sent under the FindOrganization tag with the id stored
 * under OrganizationId.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindOrganizationRequest : DictionaryMessage
    {
        public string OrganizationId { get; }
        public FindOrganizationRequest(string organizationId)
           : base(AdminTags.FindOrganization)
        {
            OrganizationId = organizationId;
            // Writes the property, already assigned from the argument on the line above, so the
            // stored and sent values match.
            AddMessage(AdminTags.OrganizationId, new StringElement(OrganizationId));
        }
        /// <summary>
        /// Being public, this constructor can be called without Convert's tag check, so a direct
        /// caller must have checked the tag.
        /// </summary>
        public FindOrganizationRequest(Message message)
           : base(message)
        {
            OrganizationId = GetElement<StringElement>(AdminTags.OrganizationId).Value;
        }
        public static FindOrganizationRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.FindOrganization) return null;
            return new FindOrganizationRequest(message);
        }
    }
}
