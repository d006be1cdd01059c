/*
 * Builds or reads the reply to a diagnosis-results search. It holds the total match count and one
 * page of DiagnosisResultMessage items in a ListElement. Both constructors derive the typed list
 * from that ListElement through DiagnosisResultMessage.Convert, so the property always mirrors
 * what is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.User
{
    internal class FindUserDiagnosisResultsResult : DictionaryMessage
    {
        public IReadOnlyList<DiagnosisResultMessage> DiagnosisResults { get; }

        public int TotalCount { get; }

        public FindUserDiagnosisResultsResult(int totalCount, IEnumerable<DiagnosisResultMessage> records)
            : base(LorvizoTags.FindDiagnosisResultsSuccess)
        {
            // TotalCount is independent of how many records are passed. For example, 42 matches
            // with a page size of 10 gives TotalCount 42 and 10 items.
            TotalCount = totalCount;
            AddMessage(LorvizoTags.TotalCount, new IntegerElement(totalCount));

            var element = new ListElement();
            // The records are enumerated once. A null sequence makes foreach throw a
            // NullReferenceException.
            foreach (var m in records)
            {
                element.AddMessage(m);
            }
            // Built from the list element's contents and not from records directly. An entry whose
            // tag is not DiagnosisResult therefore appears as a null item.
            DiagnosisResults = new List<DiagnosisResultMessage>(element.Value.Select(DiagnosisResultMessage.Convert));
            AddMessage(LorvizoTags.DiagnosisResults, element);
        }

        public FindUserDiagnosisResultsResult(Message message) : base(message)
        {
            TotalCount = GetElement<IntegerElement>(LorvizoTags.TotalCount).Value;
            DiagnosisResults = new List<DiagnosisResultMessage>(GetElement<ListElement>(LorvizoTags.DiagnosisResults).Value.Select(DiagnosisResultMessage.Convert));
        }

        public static FindUserDiagnosisResultsResult Convert(Message message)
        {
            if (message.Tag == LorvizoTags.FindDiagnosisResultsSuccess)
            {
                return new FindUserDiagnosisResultsResult(message);
            }
            return null;
        }
    }

}
