/*
 * Defines the request and the result of a chat-table validation. The request carries a list of
 * chat table ids, and the result carries the ids reported as not available. Both write the ids as
 * string entries tagged ChatTableId inside one ListElement stored under ChatTags.ChatMemberIds.
 * Both read them back by casting each entry's element to StringElement, and each Convert checks
 * its own message tag first.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
 
    public class ValidationChatTablesRequest : DictionaryMessage
    {
        public IReadOnlyList<string> ChatTableIds { get; }

        public ValidationChatTablesRequest(IEnumerable<string> chaTableIds) : base(ChatTags.ValidationChatTables)
        {
            // ToList throws ArgumentNullException for a null argument. Duplicates are kept, so ids
            // a, a, b become three list entries.
            ChatTableIds = new List<string>(chaTableIds.ToList());

            var chatMemberIds = new ListElement();
            foreach (var chatTableId in ChatTableIds)
            {
                chatMemberIds.AddMessage(ChatTags.ChatTableId, new StringElement(chatTableId));
            }

            AddMessage(ChatTags.ChatMemberIds, chatMemberIds);
        }

        private ValidationChatTablesRequest(Message message) : base(message)
        {
            // An entry whose element is not a StringElement throws InvalidCastException here, and
            // nothing in Convert catches it.
            ChatTableIds = new List<string>(GetElement<ListElement>(ChatTags.ChatMemberIds).Value.Select(x => ((StringElement)x.Element).Value).ToList());
        }

        public static ValidationChatTablesRequest Convert(Message message)
        {
            if (message.Tag != ChatTags.ValidationChatTables)
            {
                return null;
            }

            return new ValidationChatTablesRequest(message);
        }
    }
    public class ValidationChatTablesResult : DictionaryMessage
    {
        public IReadOnlyList<string> NotAvailableChatTableIds { get; }

        public ValidationChatTablesResult(IEnumerable<string> chaTableIds) : base(ChatTags.ValidationChatTablesResult)
        {
            // Uses the same layout as the request, including the ChatMemberIds key, so only the
            // message tag distinguishes a result from a request.
            NotAvailableChatTableIds = new List<string>(chaTableIds.ToList());

            var chatMemberIds = new ListElement();
            foreach (var chatTableId in NotAvailableChatTableIds)
            {
                chatMemberIds.AddMessage(ChatTags.ChatTableId, new StringElement(chatTableId));
            }

            AddMessage(ChatTags.ChatMemberIds, chatMemberIds);
        }

        private ValidationChatTablesResult(Message message) : base(message)
        {
            // Uses the same cast as the request, so a non-string entry throws
            // InvalidCastException.
            NotAvailableChatTableIds = new List<string>(GetElement<ListElement>(ChatTags.ChatMemberIds).Value.Select(x => ((StringElement)x.Element).Value).ToList());
        }

        public static ValidationChatTablesResult Convert(Message message)
        {
            if (message.Tag != ChatTags.ValidationChatTablesResult)
            {
                return null;
            }

            return new ValidationChatTablesResult(message);
        }
    }
}
