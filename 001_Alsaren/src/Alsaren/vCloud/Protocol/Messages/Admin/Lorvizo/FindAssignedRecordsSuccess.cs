/*
 * Holds a list of terminal share records plus a total count as a success reply. On the sending
 * side an empty ListElement is registered under AdminTags.ShareRecords and kept in
 * _assignedTerminalRecordsListElement, which Add appends to. On the reading side the list and the
 * count come from the received message, and Convert reads only messages tagged
 * AdminTags.FindAssignedRecordsSuccess.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    /// <summary>
    /// 查询分享记录成功
    /// </summary>
    internal class FindAssignedRecordsSuccess : DictionaryMessage
    {
        private readonly ListElement _assignedTerminalRecordsListElement;

        /// <summary>
        /// 查到的指定终端记录
        /// </summary>
        public IReadOnlyList<AdminShareTerminalRecordMessage> AssignedTerminalRecords
        {
            // Converts each stored entry with AdminShareTerminalRecordMessage.Convert on every
            // read and returns a new list, a snapshot of the entries present at the time of the
            // call.
            get { return new List<AdminShareTerminalRecordMessage>(_assignedTerminalRecordsListElement.Value.Select(AdminShareTerminalRecordMessage.Convert)); }
        }

        public int TotalCount { get; }

        public FindAssignedRecordsSuccess(int totalCount)
            : base(AdminTags.FindAssignedRecordsSuccess)
        {
            _assignedTerminalRecordsListElement = new ListElement();
            AddMessage(AdminTags.ShareRecords, _assignedTerminalRecordsListElement);
            TotalCount = totalCount;
            AddMessage(AdminTags.TotalCount, new IntegerElement(totalCount));
        }

        /// <summary>
        /// This reading constructor is public, so it can be called directly without the tag check
        /// that Convert applies.
        /// </summary>
        public FindAssignedRecordsSuccess(Message message)
            : base(message)
        {
            _assignedTerminalRecordsListElement = GetElement<ListElement>(AdminTags.ShareRecords);
            TotalCount = GetElement<IntegerElement>(AdminTags.TotalCount).Value;
        }

        public void Add(AdminShareTerminalRecordMessage adminInfoMessage)
        {
            _assignedTerminalRecordsListElement.AddMessage(adminInfoMessage);
        }

        public static FindAssignedRecordsSuccess Convert(Message message)
        {
            return message.Tag == AdminTags.FindAssignedRecordsSuccess ? new FindAssignedRecordsSuccess(message) : null;
        }
    }
}
