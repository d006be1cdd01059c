/*
 * Carries one friend id as a dictionary message tagged DeleteFriend. It shares the FriendId
 * element tag with the notification and is told apart only by its message tag. Convert returns
 * null for any other tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    public class DeleteFriendRequest : DictionaryMessage
    {
        public string FriendId { get; }

        public DeleteFriendRequest(string friendId)
            : base(AddressBookTags.DeleteFriend)
        {
            FriendId = friendId;
            AddMessage(AddressBookTags.FriendId, new StringElement(friendId));
        }

        private DeleteFriendRequest(Message message)
            : base(message)
        {
            FriendId = GetElement<StringElement>(AddressBookTags.FriendId).Value;
        }

        public static DeleteFriendRequest Convert(Message message)
        {
            if (message.Tag != AddressBookTags.DeleteFriend)
                return null;
            return new DeleteFriendRequest(message);
        }
    }
}
