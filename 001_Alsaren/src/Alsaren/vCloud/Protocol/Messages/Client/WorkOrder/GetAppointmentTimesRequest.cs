/*
 * Requests the appointment times for one organization. The value constructor writes the
 * organization id under WorkOrderTags.OrganizationId in a GetAppointmentTimes message, the Message
 * constructor reads it back, and Convert returns null unless the tag is GetAppointmentTimes.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    internal class GetAppointmentTimesRequest : DictionaryMessage
    {
        public string OrganizationId { get; }

        public GetAppointmentTimesRequest(string organizationId)
            : base(WorkOrderTags.GetAppointmentTimes)
        {
            OrganizationId = organizationId;
            AddMessage(WorkOrderTags.OrganizationId, new StringElement(organizationId));
        }

        public GetAppointmentTimesRequest(Message message) : base(message)
        {
            OrganizationId = this.GetElement<StringElement>(WorkOrderTags.OrganizationId).Value;
        }

        public static GetAppointmentTimesRequest Convert(Message message)
        {
            return message.Tag == WorkOrderTags.GetAppointmentTimes ? new GetAppointmentTimesRequest(message) : null;
        }
    }
}
