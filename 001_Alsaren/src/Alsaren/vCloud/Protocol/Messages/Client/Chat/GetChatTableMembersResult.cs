/*
 * Answers a member-list request with the table's members as ChatMemberMessage entries held in one
 * list element under ChatMembers. The field keeps that list element whichever constructor ran, and
 * Members converts its entries back each time it is read.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
    internal class GetChatTableMembersResult : DictionaryMessage
    {
        private readonly ListElement _membersElement;
        public List<ChatMemberMessage> Members => _membersElement.Value.Select(ChatMemberMessage.Convert).ToList();

        public GetChatTableMembersResult(IEnumerable<ChatMemberMessage> members) : base(ChatTags.GetChatTableMembersResult)
        {
            _membersElement = new ListElement();
            foreach (var member in members)
            {
                // Members are appended straight to the list's Value collection rather than through
                // AddMessage, which the other chat results use.
                _membersElement.Value.Add(member);
            }
            AddMessage(ChatTags.ChatMembers, _membersElement);
        }

        private GetChatTableMembersResult(Message message) : base(message)
        {
            _membersElement = GetElement<ListElement>(ChatTags.ChatMembers);
        }

        public static GetChatTableMembersResult Convert(Message message)
        {
            if (message.Tag != ChatTags.GetChatTableMembersResult)
            {
                return null;
            }

            return new GetChatTableMembersResult(message);
        }
    }
}
