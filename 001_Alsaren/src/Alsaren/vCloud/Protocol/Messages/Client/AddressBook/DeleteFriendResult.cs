/*
 * Carries one chat-table id as a dictionary message tagged DeleteFriendResult. The public
 * constructor writes the id under the ChatTableId tag. Convert returns null for any other tag;
 * otherwise the id is read back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    public class DeleteFriendResult : DictionaryMessage
    {
        public string ChatTableId { get; }

        public DeleteFriendResult(string chatTableId)
            : base(AddressBookTags.DeleteFriendResult)
        {
            ChatTableId = chatTableId;
            AddMessage(AddressBookTags.ChatTableId, new StringElement(chatTableId));
        }

        private DeleteFriendResult(Message message)
            : base(message)
        {
            ChatTableId = GetElement<StringElement>(AddressBookTags.ChatTableId).Value;
        }

        public static DeleteFriendResult Convert(Message message)
        {
            if (message.Tag != AddressBookTags.DeleteFriendResult)
                return null;
            return new DeleteFriendResult(message);
        }
    }
}
