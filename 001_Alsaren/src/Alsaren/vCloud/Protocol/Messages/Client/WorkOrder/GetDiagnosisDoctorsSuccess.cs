/*
 * Answers a diagnosis-doctors request with a total count and a list of doctor entries. The file
 * also defines DiagnosisDoctorMessage, the entry type that GetUsersByOrganizationSuccess uses as
 * well. Each doctor is a nested message tagged DiagnosisDoctor, holding an id, a name, first and
 * last names and a list of terminal ids. In both types the value constructor writes tagged
 * elements, the Message constructor reads them back, and Convert returns null when the tag does
 * not match.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    internal class GetDiagnosisDoctorsSuccess : DictionaryMessage
    {
        public IReadOnlyList<DiagnosisDoctorMessage> DiagnosisDoctors { get; }
        
        /// <summary>
        /// Sent as given and not computed from the list, so it can differ from
        /// DiagnosisDoctors.Count.
        /// </summary>
        public int TotalCount { get; }

        public GetDiagnosisDoctorsSuccess(int totalCount, IEnumerable<DiagnosisDoctorMessage> diagnosisDoctors)
            : base(WorkOrderTags.GetDiagnosisDoctorsSuccess)
        {
            TotalCount = totalCount;
            AddMessage(WorkOrderTags.TotalCount, new IntegerElement(totalCount));
            var listElement = new ListElement();
            foreach (var diagnosisDoctor in diagnosisDoctors)
            {
                listElement.AddMessage(diagnosisDoctor);
            }
            // Rebuilt through DiagnosisDoctorMessage.Convert, so it holds new instances parsed
            // from the stored messages, not the caller's objects. A stored entry whose tag is not
            // DiagnosisDoctor becomes a null item rather than being dropped, both here and on
            // receipt.
            DiagnosisDoctors = new List<DiagnosisDoctorMessage>(listElement.Value.Select(DiagnosisDoctorMessage.Convert).ToList());
            AddMessage(WorkOrderTags.DiagnosisDoctors, listElement);
        }

        public GetDiagnosisDoctorsSuccess(Message message)
            : base(message)
        {
            TotalCount = this.GetElement<IntegerElement>(WorkOrderTags.TotalCount).Value;
            DiagnosisDoctors = new List<DiagnosisDoctorMessage>(
                this.GetElement<ListElement>(WorkOrderTags.DiagnosisDoctors).Value.Select(DiagnosisDoctorMessage.Convert).ToList());

        }

        public static GetDiagnosisDoctorsSuccess Convert(Message message)
        {
            return message.Tag == WorkOrderTags.GetDiagnosisDoctorsSuccess ? new GetDiagnosisDoctorsSuccess(message) : null;
        }
    }

    public class DiagnosisDoctorMessage : DictionaryMessage
    {
        public string Id { get; }

        public string Name { get; }

        public string FirstName { get; }

        public string LastName { get; }

        public IReadOnlyList<string> TerminalIds { get; }


        public DiagnosisDoctorMessage(string id, string name, string firstName, string lastName, IEnumerable<string> terminalIds)
            : base(WorkOrderTags.DiagnosisDoctor)
        {
            Id = id;
            Name = name;
            FirstName = firstName;
            LastName = lastName;
            AddMessage(WorkOrderTags.DiagnosisDoctorId, new StringElement(id));
            AddMessage(WorkOrderTags.DiagnosisDoctorName, new StringElement(name));
            AddMessage(WorkOrderTags.FirstName, new StringElement(firstName));
            AddMessage(WorkOrderTags.LastName, new StringElement(lastName));

            var terminalListElement = new ListElement();
            foreach (var terminalId in terminalIds)
            {
                terminalListElement.AddMessage(WorkOrderTags.TerminalId, new StringElement(terminalId));
            }
            AddMessage(WorkOrderTags.TerminalIds, terminalListElement);

            // Built from terminalIds directly, not from the list element, so the sequence is
            // enumerated a second time. A sequence that yields different items on each pass would
            // leave this property and the message out of step.
            TerminalIds = new List<string>(terminalIds);
        }

        public DiagnosisDoctorMessage(Message message) : base(message)
        {
            Id = this.GetElement<StringElement>(WorkOrderTags.DiagnosisDoctorId).Value;
            Name = this.GetElement<StringElement>(WorkOrderTags.DiagnosisDoctorName).Value;
            FirstName = this.GetElement<StringElement>(WorkOrderTags.FirstName).Value;
            LastName = this.GetElement<StringElement>(WorkOrderTags.LastName).Value;
            // Each terminal entry must hold a StringElement; the direct cast throws
            // InvalidCastException for any other element type.
            TerminalIds = new List<string>(this.GetElement<ListElement>(WorkOrderTags.TerminalIds).Value.Select(x => ((StringElement)x.Element).Value));
        }

        public static DiagnosisDoctorMessage Convert(Message message)
        {
            return message.Tag == WorkOrderTags.DiagnosisDoctor ? new DiagnosisDoctorMessage(message) : null;
        }
    }
}
