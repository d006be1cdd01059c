/*
 * Asks for the diagnosis doctors of one terminal. The terminal id is written under
 * WorkOrderTags.TerminalId in a GetDiagnosisDoctors message, read back by the Message constructor,
 * and Convert yields null for any other tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    internal class GetDiagnosisDoctorsRequest : DictionaryMessage
    {
        public string TerminalId { get; }

        public GetDiagnosisDoctorsRequest(string terminalId)
            : base(WorkOrderTags.GetDiagnosisDoctors)
        {
            TerminalId = terminalId;
            AddMessage(WorkOrderTags.TerminalId, new StringElement(terminalId));
        }

        public GetDiagnosisDoctorsRequest(Message message)
            : base(message)
        {
            TerminalId = this.GetElement<StringElement>(WorkOrderTags.TerminalId).Value;
        }

        public static GetDiagnosisDoctorsRequest Convert(Message message)
        {
            return message.Tag == WorkOrderTags.GetDiagnosisDoctors ? new GetDiagnosisDoctorsRequest(message) : null;
        }
    }
}
