/*
 * Asks for several chat tables at once by id. The sending constructor copies the ids into a list
 * and packs them into one list element, with one string entry tagged ChatTableId per id, stored
 * under ChatTableIds. After Convert confirms the tag, the receiving side unpacks that list back
 * into strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
    internal class GetChatTableByIdsRequest : DictionaryMessage
    {
        public IReadOnlyList<string> ChatTableIds { get; }

        public GetChatTableByIdsRequest(IEnumerable<string> chatTableIds)
            : base(ChatTags.GetChatTableByIdsRequest)
        {
            // ToList enumerates the input once and keeps a snapshot, so later changes to the
            // caller's sequence do not reach the message.
            ChatTableIds = chatTableIds.ToList();
            var listElement = new ListElement();

            foreach (var id in ChatTableIds)
            {
                listElement.AddMessage(ChatTags.ChatTableId, new StringElement(id));
            }
            AddMessage(ChatTags.ChatTableIds, listElement);
        }

        private GetChatTableByIdsRequest(Message message) : base(message)
        {
            ChatTableIds = GetElement<ListElement>(ChatTags.ChatTableIds).Value.Select(x => ((StringElement) x.Element).Value).ToList();
        }

        public static GetChatTableByIdsRequest Convert(Message message)
        {
            if (message.Tag != ChatTags.GetChatTableByIdsRequest)
            {
                return null;
            }

            return new GetChatTableByIdsRequest(message);
        }
    }
}
