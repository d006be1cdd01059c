/*
 * Filter criteria for a terminal record query: a date range, a filter type, a keyword, a
 * current-user flag, and lists of organization and terminal ids. The building constructor stores
 * each scalar as a single element and each id list as a list element of string entries, then reads
 * the ids back out of those lists. The private constructor, reached through Convert, reads
 * everything by tag. GetRecordsRequest nests this message and parses it back by its RecordFilter
 * tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminialReords
{
    internal class RecordFilterMessage : DictionaryMessage
    {
        /// <summary>
        /// Only the building constructor sets these fields. An instance built from a received
        /// message leaves both null and takes its id lists from GetElement instead.
        /// </summary>
        private readonly ListElement _organizationIdListElement;
        private readonly ListElement _terminalIdListElement;

        /// <summary>
        /// The settable properties change only the property after construction; the elements added
        /// in the constructor keep the original values.
        /// </summary>
        public RecordFilterType FilterType { get; set; }

        public string Keyword { get; set; }

        public bool IsFilterByCurrentUser { get; set; }

        public DateTime StartDateTime { get; set; }

        public DateTime EndDateTime { get; set; }

        public IReadOnlyList<string> TerminalIds { get; }

        public IReadOnlyList<string> OrganizationIds { get; }

        public RecordFilterMessage(DateTime startDateTime, DateTime endDateTime, IEnumerable<string> orgIds, IEnumerable<string> trmIds, bool isByCurrentUser, string keyword, RecordFilterType filterType) : base(LorvizoTags.RecordFilter)
        {
            StartDateTime = startDateTime;
            EndDateTime = endDateTime;
            FilterType = filterType;
            IsFilterByCurrentUser = isByCurrentUser;
            Keyword = keyword;

            AddMessage(LorvizoTags.StartDateTime, new DateTimeElement(startDateTime));
            AddMessage(LorvizoTags.EndDateTime, new DateTimeElement(endDateTime));
            // The enum goes on the wire as its integer value and is cast back when read.
            AddMessage(LorvizoTags.TerminalRecordFilterType, new IntegerElement((int)filterType));
            AddMessage(LorvizoTags.IsFilterByCurrentUser, new BoolElement(isByCurrentUser));
            AddMessage(LorvizoTags.Keyword, new StringElement(keyword));

            //OrganizationId
            {
                _organizationIdListElement = new ListElement();
                // orgIds and trmIds must not be null, because foreach over null throws. An empty
                // sequence gives an empty list element and an empty id list.
                foreach (var orgId in orgIds)
                {
                    _organizationIdListElement.AddMessage(LorvizoTags.OrganizationId, new StringElement(orgId));
                }
                // For orgIds a, b this adds two OrganizationId entries, and OrganizationIds reads
                // back a, b.
                OrganizationIds = _organizationIdListElement.Value.Select(x => ((StringElement)x.Element).Value).ToList();
                AddMessage(LorvizoTags.OrganizationIds, _organizationIdListElement);
            }

            //TerminalId
            {
                _terminalIdListElement = new ListElement();
                foreach (var trmId in trmIds)
                {
                    _terminalIdListElement.AddMessage(LorvizoTags.TerminalId, new StringElement(trmId));
                }
                TerminalIds = _terminalIdListElement.Value.Select(x => ((StringElement)x.Element).Value).ToList();
                AddMessage(LorvizoTags.TerminalIds, _terminalIdListElement);
            }
        }

        private RecordFilterMessage(Message message) : base(message)
        {
            StartDateTime = GetElement<DateTimeElement>(LorvizoTags.StartDateTime).Value;
            EndDateTime = GetElement<DateTimeElement>(LorvizoTags.EndDateTime).Value;
            // A C# enum cast accepts any integer, so a stored value that matches no
            // RecordFilterType member still produces an enum value here.
            FilterType = (RecordFilterType)GetElement<IntegerElement>(LorvizoTags.TerminalRecordFilterType).Value;
            IsFilterByCurrentUser = GetElement<BoolElement>(LorvizoTags.IsFilterByCurrentUser).Value;
            Keyword = GetElement<StringElement>(LorvizoTags.Keyword).Value;
            TerminalIds = GetElement<ListElement>(LorvizoTags.TerminalIds).Value.Select(x => ((StringElement)x.Element).Value).ToList();
            OrganizationIds = GetElement<ListElement>(LorvizoTags.OrganizationIds).Value.Select(x => ((StringElement)x.Element).Value).ToList();
        }

        public static RecordFilterMessage Convert(Message message)
        {
            if (message.Tag != LorvizoTags.RecordFilter)
            {
                return null;
            }
            return new RecordFilterMessage(message);
        }
    }
}
