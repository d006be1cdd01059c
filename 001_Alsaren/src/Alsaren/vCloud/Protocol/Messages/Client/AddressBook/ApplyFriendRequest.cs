/*
 * Builds and parses a friend application sent under the ApplyAddress tag, carrying an id, an
 * ApplyType, sender and target ids and a message text. The building constructor creates the id
 * itself. The private reading constructor, reached through Convert, takes every value from the
 * message.
 */
using System;
using Alsaren.IUS.Common.Transfer;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    internal class ApplyFriendRequest : DictionaryMessage
    {
        public string Id { get; }
        public ApplyType Type { get; }
        public string SenderId { get; }
        public string TargetId { get; }
        public string Message { get; }

        public ApplyFriendRequest(ApplyType type, string senderId, string targetId, string message)
            : base(AddressBookTags.ApplyAddress)

        {
            // The id comes from IdHelper rather than a parameter, so a request rebuilt through
            // Convert keeps the id that was sent instead of getting a new one.
            Id = IdHelper.Generate<string>();
            Type = type;
            SenderId = senderId;
            TargetId = targetId;
            // A null message becomes an empty string, so in this constructor the ApplyMessage
            // element gets a non-null string, while the id strings pass through as given.
            Message = message ?? String.Empty;

            AddMessage(AddressBookTags.ApplyId, new StringElement(Id));
            AddMessage(AddressBookTags.ApplyType, new IntegerElement((int)type));
            AddMessage(AddressBookTags.ApplySenderId, new StringElement(senderId));
            AddMessage(AddressBookTags.ApplyTargetId, new StringElement(targetId));
            AddMessage(AddressBookTags.ApplyMessage, new StringElement(Message));
        }

        private ApplyFriendRequest(Message message)
            : base(message)
        {
            Id = GetElement<StringElement>(AddressBookTags.ApplyId).Value;
            // The integer is cast straight to ApplyType with no range check, so a number with no
            // named member still comes through; for example, 99 becomes (ApplyType)99.
            Type = (ApplyType) GetElement<IntegerElement>(AddressBookTags.ApplyType).Value;
            SenderId = GetElement<StringElement>(AddressBookTags.ApplySenderId).Value;
            TargetId = GetElement<StringElement>(AddressBookTags.ApplyTargetId).Value;
            Message = GetElement<StringElement>(AddressBookTags.ApplyMessage).Value;
        }

        public static ApplyFriendRequest Convert(Message message)
        {
            if (message.Tag != AddressBookTags.ApplyAddress)
            {
                return null;
            }

            return new ApplyFriendRequest(message);
        }

    }
}
