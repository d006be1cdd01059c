/*
 * Request for the exams of several patients, holding the ids both as a read-only list and as a
 * ListElement of string elements tagged APITags.PatientId. Convert returns null unless the message
 * carries the FindExamDatasRequest tag.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.API
{
    class FindExamDatasRequest : DictionaryMessage
    {
        public IReadOnlyList<string> PatientIds { get; }

        public FindExamDatasRequest(IEnumerable<string> patientIds) : base(APITags.FindExamDatasRequest)
        {
            // ToList copies the incoming sequence once, so later changes to the caller's
            // collection alter neither PatientIds nor the list that is sent.
            PatientIds = patientIds.ToList();

            var patientIds1 = new ListElement();
            foreach (var patientId in PatientIds)
            {
                patientIds1.AddMessage(APITags.PatientId, new StringElement(patientId));
            }
            AddMessage(APITags.PatientIds, patientIds1);
        }

        protected FindExamDatasRequest(Message message) : base(message)
        {
            // Each list item's element is cast directly to StringElement, so an item of another
            // element type throws InvalidCastException; an empty list gives an empty PatientIds.
            PatientIds = GetElement<ListElement>(APITags.PatientIds)
                .Value
                .Select(x => ((StringElement) x.Element).Value)
                .ToList();
        }

        public static FindExamDatasRequest Convert(Message message)
        {
            if (message.Tag != APITags.FindExamDatasRequest)
                return null;
            return new FindExamDatasRequest(message);
        }
    }
}
