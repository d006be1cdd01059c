/*
 * Asks the server to get or create a work order for a patient. The patient id goes under
 * WorkOrderTags.PatientId in a message tagged AddOrGetWorkOrderByPatientId, the Message
 * constructor reads it back, and Convert returns null for other tags.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    internal class GetOrCreateWorkOrderByPatientIdRequest : DictionaryMessage
    {
        public string PatientId { get; }

        public GetOrCreateWorkOrderByPatientIdRequest(string patientId) : base(WorkOrderTags.AddOrGetWorkOrderByPatientId)
        {
            PatientId = patientId;
            // The identity-card name lookup uses the same PatientId tag; only the outer tag tells
            // the two requests apart.
            AddMessage(WorkOrderTags.PatientId, new StringElement(patientId));
        }

        public GetOrCreateWorkOrderByPatientIdRequest(Message message) : base(message)
        {
            PatientId = this.GetElement<StringElement>(WorkOrderTags.PatientId).Value;
        }

        public static GetOrCreateWorkOrderByPatientIdRequest Convert(Message message)
        {
            return message.Tag == WorkOrderTags.AddOrGetWorkOrderByPatientId ? new GetOrCreateWorkOrderByPatientIdRequest(message) : null;
        }
    }
}
