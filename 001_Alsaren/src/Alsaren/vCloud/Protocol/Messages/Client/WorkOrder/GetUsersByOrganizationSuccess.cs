/*
 * Answers a users-by-organization request with a total count and a list of DiagnosisDoctorMessage
 * entries. It is built and parsed the same way as GetDiagnosisDoctorsSuccess, but under the
 * GetUsersByOrganizationSuccess tag.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    internal class GetUsersByOrganizationSuccess : DictionaryMessage
    {
        public IReadOnlyList<DiagnosisDoctorMessage> DiagnosisDoctors { get; }

        public int TotalCount { get; }

        public GetUsersByOrganizationSuccess(int totalCount, IEnumerable<DiagnosisDoctorMessage> diagnosisDoctors)
            : base(WorkOrderTags.GetUsersByOrganizationSuccess)
        {
            TotalCount = totalCount;
            // Written as given, not taken from the list, so it need not equal
            // DiagnosisDoctors.Count.
            AddMessage(WorkOrderTags.TotalCount, new IntegerElement(totalCount));
            var listElement = new ListElement();
            foreach (var diagnosisDoctor in diagnosisDoctors)
            {
                listElement.AddMessage(diagnosisDoctor);
            }
            // Entries are re-parsed through DiagnosisDoctorMessage.Convert, so the property holds
            // new instances, and a stored entry with another tag shows up as null.
            DiagnosisDoctors = new List<DiagnosisDoctorMessage>(listElement.Value.Select(DiagnosisDoctorMessage.Convert).ToList());
            AddMessage(WorkOrderTags.DiagnosisDoctors, listElement);
        }

        public GetUsersByOrganizationSuccess(Message message)
            : base(message)
        {
            TotalCount = this.GetElement<IntegerElement>(WorkOrderTags.TotalCount).Value;
            DiagnosisDoctors = new List<DiagnosisDoctorMessage>(
                this.GetElement<ListElement>(WorkOrderTags.DiagnosisDoctors).Value.Select(DiagnosisDoctorMessage.Convert).ToList());
        }

        public static GetUsersByOrganizationSuccess Convert(Message message)
        {
            return message.Tag == WorkOrderTags.GetUsersByOrganizationSuccess ? new GetUsersByOrganizationSuccess(message) : null;
        }
    }
}
