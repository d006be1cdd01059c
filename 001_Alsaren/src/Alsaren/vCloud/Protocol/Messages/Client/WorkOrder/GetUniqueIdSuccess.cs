/*
 * Carries a single work order id as a string under WorkOrderTags.WorkOrderId, in a message tagged
 * GetWorkOrderIdSuccess. One constructor writes the id and the other reads it from a received
 * message; Convert returns null when the tag differs.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    internal class GetUniqueIdSuccess : DictionaryMessage
    {
        public string WorkOrderId { get; }

        public GetUniqueIdSuccess(string workOrderId) : base(WorkOrderTags.GetWorkOrderIdSuccess)
        {
            WorkOrderId = workOrderId;
            AddMessage(WorkOrderTags.WorkOrderId, new StringElement(workOrderId));
        }

        public GetUniqueIdSuccess(Message message) : base(message)
        {
            WorkOrderId = this.GetElement<StringElement>(WorkOrderTags.WorkOrderId).Value;
        }

        public static GetUniqueIdSuccess Convert(Message message)
        {
            return message.Tag == WorkOrderTags.GetWorkOrderIdSuccess ? new GetUniqueIdSuccess(message) : null;
        }
    }
}
