/*
 * Returns the chat tables found for a by-ids request as ChatTableMessage entries in one list under
 * the ChatTables tag. Both constructors end up holding the same kind of ListElement: the sending
 * one fills a new list and adds it, and the receiving one fetches it from the decoded message.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
    class GetChatTableByIdsResult : DictionaryMessage
    {
        private readonly ListElement _chatTableElement;
        /// <summary>
        /// The list is converted anew on every access, so each read builds a fresh list; store the
        /// result when it is read repeatedly.
        /// </summary>
        public IReadOnlyList<ChatTableMessage> ChatTableMessages => _chatTableElement.Value.Select(ChatTableMessage.Convert).ToList();

        public GetChatTableByIdsResult(IEnumerable<ChatTableMessage> members) : base(ChatTags.GetChatTableByIdsResult)
        {
            _chatTableElement = new ListElement();
            foreach (var member in members)
            {
                _chatTableElement.AddMessage(member);
            }
            AddMessage(ChatTags.ChatTables, _chatTableElement);
        }

        private GetChatTableByIdsResult(Message message) : base(message)
        {
            _chatTableElement = GetElement<ListElement>(ChatTags.ChatTables);
        }

        public static GetChatTableByIdsResult Convert(Message message)
        {
            if (message.Tag != ChatTags.GetChatTableByIdsResult)
            {
                return null;
            }

            return new GetChatTableByIdsResult(message);
        }
    }
}
