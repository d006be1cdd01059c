/*
 * Carries a friend-application notice as four strings: the application id, sender id, target id
 * and message text. The public constructor writes each one under its own AddressBookTags key. The
 * reading constructor is private, so outside code rebuilds an instance through Convert, which
 * returns null when the tag is not ApplyFriendNotification.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    internal class ApplyFriendNotification : DictionaryMessage
    {
        public string ApplyId { get; }
        public string SenderId { get; }
        public string TargetId { get; }
        public string Message { get; }

        public ApplyFriendNotification(string applyId, string senderId, string targetId, string message) 
            : base(AddressBookTags.ApplyFriendNotification)
        {
            ApplyId = applyId;
            SenderId = senderId;
            TargetId = targetId;
            Message = message;

            // ApplyId is written from the property, which already holds the applyId parameter's
            // value, so it matches the other three elements built from parameters.
            AddMessage(AddressBookTags.ApplyId, new StringElement(ApplyId));
            AddMessage(AddressBookTags.ApplySenderId, new StringElement(senderId));
            AddMessage(AddressBookTags.ApplyTargetId, new StringElement(targetId));
            AddMessage(AddressBookTags.ApplyMessage, new StringElement(message));
        }

        private ApplyFriendNotification(Message message) 
            : base(message)
        {
            ApplyId = GetElement<StringElement>(AddressBookTags.ApplyId).Value;
            SenderId = GetElement<StringElement>(AddressBookTags.ApplySenderId).Value;
            TargetId = GetElement<StringElement>(AddressBookTags.ApplyTargetId).Value;
            Message = GetElement<StringElement>(AddressBookTags.ApplyMessage).Value;
        }

        /// <summary>
        /// Callers must check for null, because a message with any other tag yields null rather
        /// than an exception.
        /// </summary>
        public static ApplyFriendNotification Convert(Message message)
        {
            if (message.Tag != AddressBookTags.ApplyFriendNotification)
            {
                return null;
            }

            return new ApplyFriendNotification(message);
        }
    }
}
