/*
 * Asks for a patient's name given an identity card id, sent as one string under
 * WorkOrderTags.PatientId in a message tagged FindPatientName. The Message constructor reads that
 * string back, and Convert returns null for any other tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    internal class FindPatientNameByIdentityCardIdRequest : DictionaryMessage
    {
        public string IdentityCardId { get; }

        public FindPatientNameByIdentityCardIdRequest(string identityCardId)
            : base(WorkOrderTags.FindPatientName)
        {
            IdentityCardId = identityCardId;
            // The id goes under the PatientId tag; no separate identity-card tag is used.
            AddMessage(WorkOrderTags.PatientId, new StringElement(identityCardId));
        }

        public FindPatientNameByIdentityCardIdRequest(Message message)
            : base(message)
        {
            IdentityCardId = this.GetElement<StringElement>(WorkOrderTags.PatientId).Value;
        }

        public static FindPatientNameByIdentityCardIdRequest Convert(Message message)
        {
            return message.Tag == WorkOrderTags.FindPatientName ? new FindPatientNameByIdentityCardIdRequest(message) : null;
        }
    }
}
