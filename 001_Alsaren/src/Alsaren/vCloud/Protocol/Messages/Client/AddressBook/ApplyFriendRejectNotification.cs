/*
 * Carries the name of the other party in a rejected friend application as one string element under
 * OtherPartyName, tagged ApplyFriendRejectNotification.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    internal class ApplyFriendRejectNotification : DictionaryMessage
    {
        public string OtherPartyName { get; }

        public ApplyFriendRejectNotification(string otherPartyName)
            : base(AddressBookTags.ApplyFriendRejectNotification)
        {
            OtherPartyName = otherPartyName;

            AddMessage(AddressBookTags.OtherPartyName, new StringElement(otherPartyName));
        }

        private ApplyFriendRejectNotification(Message message)
            : base(message)
        {
            OtherPartyName = GetElement<StringElement>(AddressBookTags.OtherPartyName).Value;
        }

        /// <summary>
        /// Returns null for any other tag, so only a matching message reaches the private reading
        /// constructor.
        /// </summary>
        public static ApplyFriendRejectNotification Convert(Message message)
        {
            if (message.Tag != AddressBookTags.ApplyFriendRejectNotification)
            {
                return null;
            }

            return new ApplyFriendRejectNotification(message);
        }
    }
}
