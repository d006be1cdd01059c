/*
 * Notifies that a chat table has been joined, carrying the table id, name, master id, group flag
 * and member list. The sending constructor writes the three strings, then the member list element,
 * then the group flag. The receiving constructor reads them back by tag and keeps the member list
 * element unconverted. Members turns its entries into ChatMemberMessage objects only when it is
 * read.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
    internal class JoinChatTableNotification : DictionaryMessage
    {
        private readonly ListElement _membersElement;

        public string TableId { get; }

        public string TableName { get; }

        public string MasterId { get; }

        public bool IsGroup { get; }
        /// <summary>
        /// Builds a new list on each access, so changes to the returned list do not alter the
        /// message.
        /// </summary>
        public List<ChatMemberMessage> Members => _membersElement.Value.Select(ChatMemberMessage.Convert).ToList();

        public JoinChatTableNotification(string tableId, string tableName, string masterId,
            bool isGroup, IEnumerable<ChatMemberMessage> members)
            : base(ChatTags.JoinChatTableNotification)
        {
            TableId = tableId;
            TableName = tableName;
            MasterId = masterId;
            IsGroup = isGroup;
            AddMessage(ChatTags.TableId, new StringElement(tableId));
            AddMessage(ChatTags.TableName, new StringElement(tableName));
            AddMessage(ChatTags.TableMasterId, new StringElement(masterId));
            _membersElement = new ListElement();
            foreach (var member in members)
            {
                // Members go straight into the list's Value collection, the same way
                // GetChatTableMembersResult fills its list.
                _membersElement.Value.Add(member);
            }
            AddMessage(ChatTags.ChatMembers, _membersElement);
            AddMessage(ChatTags.IsGroup, new BoolElement(IsGroup));
        }

        private JoinChatTableNotification(Message message) : base(message)
        {
            TableName = GetElement<StringElement>(ChatTags.TableName).Value;
            TableId = GetElement<StringElement>(ChatTags.TableId).Value;
            MasterId = GetElement<StringElement>(ChatTags.TableMasterId).Value;
            _membersElement = GetElement<ListElement>(ChatTags.ChatMembers);
            IsGroup = GetElement<BoolElement>(ChatTags.IsGroup).Value;
        }

        public static JoinChatTableNotification Convert(Message message)
        {
            if (message.Tag != ChatTags.JoinChatTableNotification)
            {
                return null;
            }

            return new JoinChatTableNotification(message);
        }
    }
}
