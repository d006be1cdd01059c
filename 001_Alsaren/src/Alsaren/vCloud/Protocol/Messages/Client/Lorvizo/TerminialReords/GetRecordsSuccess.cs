/*
 * Paged reply with the matching exam records and a last update time, built on GetListSuccess,
 * which takes the total count. Records go into a list element under TerminalRecords and the time
 * under LastUpdateDateTime. Both constructors fill TerminalRecords by passing each list entry
 * through ExamRecordMessage.Convert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminialReords
{
    internal class GetRecordsSuccess : GetListSuccess
    {
        public DateTime LastUpdateDateTime { get; }
        public IReadOnlyList<ExamRecordMessage> TerminalRecords { get; }

        /// <summary>
        /// totalCount goes to the base separately from records, so it can differ from the number of
        /// records passed, for example when one page is returned out of a larger result.
        /// </summary>
        public GetRecordsSuccess(int totalCount, IEnumerable<ExamRecordMessage> records, DateTime lastUpdateDateTime)
            : base(totalCount, LorvizoTags.GetTerminalRecordsSuccess)
        {
            var listElement = new ListElement();
            foreach (var item in records)
            {
                listElement.AddMessage(item);
            }
            // An entry whose tag is not TerminalRecord becomes null in TerminalRecords, because
            // Convert returns null for it.
            TerminalRecords = listElement.Value.Select(ExamRecordMessage.Convert).ToList();
            LastUpdateDateTime = lastUpdateDateTime;

            AddMessage(LorvizoTags.TerminalRecords, listElement);
            AddMessage(LorvizoTags.LastUpdateDateTime, new DateTimeElement(lastUpdateDateTime));
        }

        private GetRecordsSuccess(Message message) : base(message)
        {
            TerminalRecords = GetElement<ListElement>(LorvizoTags.TerminalRecords).Value.Select(ExamRecordMessage.Convert).ToList();
            LastUpdateDateTime = GetElement<DateTimeElement>(LorvizoTags.LastUpdateDateTime).Value;
        }

        public static GetRecordsSuccess Convert(Message message)
        {
            if (message.Tag != LorvizoTags.GetTerminalRecordsSuccess)
            {
                return null;
            }
            return new GetRecordsSuccess(message);
        }
    }
}
