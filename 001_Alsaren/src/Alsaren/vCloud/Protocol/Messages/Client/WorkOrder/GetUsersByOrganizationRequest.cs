/*
 * Requests the users of one organization, sending its id under WorkOrderTags.OrganizationId in a
 * GetUsersByOrganization message. The Message constructor reads the id back, and Convert returns
 * null for any other tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    internal class GetUsersByOrganizationRequest : DictionaryMessage
    {
        public string OrganizationId { get; }

        public GetUsersByOrganizationRequest(string organizationId)
            : base(WorkOrderTags.GetUsersByOrganization)
        {
            OrganizationId = organizationId;
            // GetAppointmentTimesRequest uses the same element tag; only the outer tag separates
            // the two requests.
            AddMessage(WorkOrderTags.OrganizationId, new StringElement(organizationId));
        }

        public GetUsersByOrganizationRequest(Message message) : base(message)
        {
            OrganizationId = this.GetElement<StringElement>(WorkOrderTags.OrganizationId).Value;
        }

        public static GetUsersByOrganizationRequest Convert(Message message)
        {
            return message.Tag == WorkOrderTags.GetUsersByOrganization ? new GetUsersByOrganizationRequest(message) : null;
        }
    }
}
