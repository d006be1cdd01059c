/*
 * Carries an admin query for user records, one page at a time, filtered by user, patient,
 * organizations, terminals and a time range. The public constructor stores each argument in a
 * property and adds a matching tagged element to a message under the FindUserRecords tag. The
 * private constructor, reached only through Convert, reads the same tags back from a received
 * Message. Both constructors must use the same tag for each field, or a round trip loses or breaks
 * that field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.ClientUser
{
    class FindUserRecordsRequest : DictionaryMessage
    {
        public int PageIndex { get; }

        public int PageSize { get; }
        public string PatientId { get; }
        public string UserId { get; }

        public IReadOnlyList<string> OrganizationIds { get; }

        public IReadOnlyList<string> TerminalIds { get; }

        public DateTime StartTime { get; }

        public DateTime EndTime { get; }

        /// <summary>
        /// organizationIds and terminalIds must not be null, since they are copied into lists and
        /// enumerated. Empty arrays give empty list elements.
        /// </summary>
        public FindUserRecordsRequest(int pageIndex, int pageSize, string userId, string patientId, string[] organizationIds, string[] terminalIds, DateTime startTime,
            DateTime endTime) :
            base(AdminTags.FindUserRecords)
        {
            PageIndex = pageIndex;
            AddMessage(AdminTags.PageIndex, new IntegerElement(pageIndex));
            PageSize = pageSize;
            AddMessage(AdminTags.PageSize, new IntegerElement(pageSize));
            UserId = userId;
            AddMessage(AdminTags.UserId, new StringElement(userId));
            PatientId = patientId;
            AddMessage(AdminTags.PatientId, new StringElement(patientId));
            OrganizationIds = new List<string>(organizationIds);
            // Each id becomes its own entry tagged OrganizationId inside one list element, so
            // ["a", "b"] is sent as a list with two string entries.
            var organizationElement = new ListElement();
            foreach (var organizationId in organizationIds)
            {
                organizationElement.AddMessage(AdminTags.OrganizationId, new StringElement(organizationId));
            }
            AddMessage(AdminTags.OrganizationIds, organizationElement);

            TerminalIds = new List<string>(terminalIds);
            var terminalElement = new ListElement();
            foreach (var terminalId in terminalIds)
            {
                terminalElement.AddMessage(AdminTags.TerminalId, new StringElement(terminalId));
            }
            AddMessage(AdminTags.TerminalIds, terminalElement);

            StartTime = startTime;
            AddMessage(AdminTags.StartDate, new DateTimeElement(startTime));
            EndTime = endTime;
            AddMessage(AdminTags.EndDate, new DateTimeElement(endTime));

        }
        private FindUserRecordsRequest(Message message)
            : base(message)
        {
            PageIndex = GetElement<IntegerElement>(AdminTags.PageIndex).Value;
            PageSize = GetElement<IntegerElement>(AdminTags.PageSize).Value;
            UserId = GetElement<StringElement>(AdminTags.UserId).Value;
            PatientId = GetElement<StringElement>(AdminTags.PatientId).Value;
            // Every list entry is cast to StringElement, so an entry of another element type makes
            // construction throw InvalidCastException.
            var organizationIds = GetElement<ListElement>(AdminTags.OrganizationIds).Value.Select(x => ((StringElement)x.Element).Value);
            OrganizationIds = new List<string>(organizationIds.ToArray());

            var terminalIds = GetElement<ListElement>(AdminTags.TerminalIds).Value.Select(x => ((StringElement)x.Element).Value);
            TerminalIds = new List<string>(terminalIds.ToArray());

            StartTime = GetElement<DateTimeElement>(AdminTags.StartDate).Value;
            EndTime = GetElement<DateTimeElement>(AdminTags.EndDate).Value;
        }

        public static FindUserRecordsRequest Convert(Message message)
        {
            // A message with any other tag yields null instead of an exception, so callers must
            // check the result.
            if (message.Tag != AdminTags.FindUserRecords)
            {
                return null;
            }
            return new FindUserRecordsRequest(message);
        }

    }
}
