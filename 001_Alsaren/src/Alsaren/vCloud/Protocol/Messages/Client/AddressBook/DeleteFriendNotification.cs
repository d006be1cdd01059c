/*
 * Carries one friend id as a dictionary message tagged DeleteFriendNotification. The public
 * constructor writes the id under the FriendId tag. Convert returns null for any other tag;
 * otherwise the private constructor reads the id back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    internal class DeleteFriendNotification : DictionaryMessage
    {
        public string FriendId { get; }

        public DeleteFriendNotification(string friendId)
            : base(AddressBookTags.DeleteFriendNotification)
        {
            FriendId = friendId;
            AddMessage(AddressBookTags.FriendId, new StringElement(FriendId));
        }

        private DeleteFriendNotification(Message message)
            : base(message)
        {
            FriendId = GetElement<StringElement>(AddressBookTags.FriendId).Value;
        }

        public static DeleteFriendNotification Convert(Message message)
        {
            if (message.Tag != AddressBookTags.DeleteFriendNotification)
                return null;
            return new DeleteFriendNotification(message);
        }
    }
}
