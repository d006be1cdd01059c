/*
 * Carries one other-party id as a dictionary message tagged BeFriendsNotification. The public
 * constructor writes the id under the OtherPartyId tag. Convert returns null for any other tag;
 * otherwise the private constructor reads the id back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    internal class BeFriendsNotification : DictionaryMessage
    {
        public string OtherPartyId { get; }

        public BeFriendsNotification(string otherPartyId)
            : base(AddressBookTags.BeFriendsNotification)
        {
            OtherPartyId = otherPartyId;
            AddMessage(AddressBookTags.OtherPartyId, new StringElement(otherPartyId));
        }

        private BeFriendsNotification(Message message)
            : base(message)
        {
            OtherPartyId = GetElement<StringElement>(AddressBookTags.OtherPartyId).Value;
        }

        public static BeFriendsNotification Convert(Message message)
        {
            if (message.Tag != AddressBookTags.BeFriendsNotification)
                return null;
            return new BeFriendsNotification(message);
        }
    }
}
