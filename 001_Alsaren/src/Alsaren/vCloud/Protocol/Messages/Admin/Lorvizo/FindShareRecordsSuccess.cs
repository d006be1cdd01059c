/*
 * Builds and reads a page of admin share terminal records. The records go into one ListElement
 * under AdminTags.ShareRecords, and a total count goes under AdminTags.TotalCount. A sender
 * creates the result with the count and calls Add for each record. A receiver uses Convert or the
 * public message constructor, which wraps the existing list element and reads the count back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class FindShareRecordsSuccess : DictionaryMessage
    {
        private readonly ListElement _adminShareTerminalRecordsListElement;

        /// <summary>
        /// Converts every stored item into a new list on each read, so the returned list is a
        /// snapshot and changes to it never reach the message.
        /// </summary>
        public IReadOnlyList<AdminShareTerminalRecordMessage> AdminShareTerminalRecords => new List<AdminShareTerminalRecordMessage>(_adminShareTerminalRecordsListElement.Value.Select(AdminShareTerminalRecordMessage.Convert));

        public int TotalCount { get; }

        public FindShareRecordsSuccess(int totalCount) : base(AdminTags.FindShareRecordsSuccess)
        {
            _adminShareTerminalRecordsListElement = new ListElement();
            AddMessage(AdminTags.ShareRecords, _adminShareTerminalRecordsListElement);
            TotalCount = totalCount;
            // TotalCount comes only from the argument and is independent of Add. A result built
            // with 12 that gets three records still reports 12 alongside three entries.
            AddMessage(AdminTags.TotalCount, new IntegerElement(totalCount));
        }

        /// <summary>
        /// This constructor is public and does not check the tag, unlike Convert, so it assumes the
        /// message already has this shape.
        /// </summary>
        public FindShareRecordsSuccess(Message message) : base(message)
        {
            _adminShareTerminalRecordsListElement = GetElement<ListElement>(AdminTags.ShareRecords);
            TotalCount = GetElement<IntegerElement>(AdminTags.TotalCount).Value;
        }

        public void Add(AdminShareTerminalRecordMessage adminInfoMessage)
        {
            _adminShareTerminalRecordsListElement.AddMessage(adminInfoMessage);
        }

        public new static FindShareRecordsSuccess Convert(Message message)
        {
            // Any other tag gives null.
            if (message.Tag == AdminTags.FindShareRecordsSuccess)
                return new FindShareRecordsSuccess(message);
            return null;
        }
    }
}
