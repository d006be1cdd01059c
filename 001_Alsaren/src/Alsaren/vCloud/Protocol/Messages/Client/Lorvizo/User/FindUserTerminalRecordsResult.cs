/*
 * Builds or reads the reply to a terminal-record search: a total count plus one page of
 * UserTerminalRecordMessage items held in a ListElement. Each constructor fills TerminalRecords by
 * converting the list element's entries, so the typed list matches the stored message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.User
{
    internal class FindUserTerminalRecordsResult : DictionaryMessage
    {
        public IReadOnlyList<UserTerminalRecordMessage> TerminalRecords { get; }

        public int TotalCount { get; }

        public FindUserTerminalRecordsResult(int totalCount, IEnumerable<UserTerminalRecordMessage> records)
            : base(LorvizoTags.GetTerminalRecordsSuccess)
        {
            TotalCount = totalCount;
            // The count is written as given, and nothing checks it against the number of records.
            // An empty page with a total of 0 is valid.
            AddMessage(LorvizoTags.TotalCount, new IntegerElement(totalCount));

            var element = new ListElement();
            foreach (var m in records)
            {
                element.AddMessage(m);
            }
            // Uses the list element as the single source. Entries not tagged UserTerminalRecord
            // come out as null items, and an empty input gives an empty list.
            TerminalRecords = new List<UserTerminalRecordMessage>(element.Value.Select(UserTerminalRecordMessage.Convert));
            AddMessage(LorvizoTags.TerminalRecords, element);
        }

        public FindUserTerminalRecordsResult(Message message) : base(message)
        {
            TotalCount = GetElement<IntegerElement>(LorvizoTags.TotalCount).Value;
            TerminalRecords = new List<UserTerminalRecordMessage>(GetElement<ListElement>(LorvizoTags.TerminalRecords).Value.Select(UserTerminalRecordMessage.Convert));
        }

        public static FindUserTerminalRecordsResult Convert(Message message)
        {
            if (message.Tag == LorvizoTags.GetTerminalRecordsSuccess)
            {
                return new FindUserTerminalRecordsResult(message);
            }
            return null;
        }
    }

}
