/*
 * Carries an application to join a group as a dictionary message tagged
 * ApplyJoinGroupNotification, made of an application id, a sender id, a group id and a text. The
 * public constructor fills the properties and writes one string element per field. Convert returns
 * null for any other tag; otherwise the private constructor reads the four elements back by the
 * same tags.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    internal class ApplyJoinGroupNotification : DictionaryMessage
    {
        public string ApplyId { get; }

        public string SenderId { get; }

        public string GroupId { get; }

        public string Message { get; }


        public ApplyJoinGroupNotification(string applyId, string senderId, string groupId, string message)
            : base(AddressBookTags.ApplyJoinGroupNotification)
        {
            ApplyId = applyId;
            SenderId = senderId;
            GroupId = groupId;
            Message = message;
            AddMessage(AddressBookTags.ApplyId, new StringElement(ApplyId));
            AddMessage(AddressBookTags.ApplySenderId, new StringElement(senderId));
            AddMessage(AddressBookTags.GroupId, new StringElement(groupId));
            // The text goes under the ApplyMessage element tag, not the message's own tag.
            AddMessage(AddressBookTags.ApplyMessage, new StringElement(message));
        }

        /// <summary>
        /// Reads by exactly the tags the public constructor writes, so both sides must keep the
        /// same tags.
        /// </summary>
        private ApplyJoinGroupNotification(Message message)
            : base(message)
        {
            ApplyId = GetElement<StringElement>(AddressBookTags.ApplyId).Value;
            SenderId = GetElement<StringElement>(AddressBookTags.ApplySenderId).Value;
            GroupId = GetElement<StringElement>(AddressBookTags.GroupId).Value;
            Message = GetElement<StringElement>(AddressBookTags.ApplyMessage).Value;
        }

        public static ApplyJoinGroupNotification Convert(Message message)
        {
            if (message.Tag != AddressBookTags.ApplyJoinGroupNotification)
                return null;
            return new ApplyJoinGroupNotification(message);
        }
    }
}
