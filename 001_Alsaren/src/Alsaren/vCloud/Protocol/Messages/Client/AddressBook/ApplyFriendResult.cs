/*
 * Carries the outcome of an application as a dictionary message tagged ApplyAddressResult, with
 * its id, a result status and an apply type. The public constructor stores the three values and
 * writes each as an element for sending. Convert returns null for any other tag; otherwise the
 * private constructor reads the same three elements back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    internal class ApplyFriendResult : DictionaryMessage
    {
        public string ApplyId { get; }

        public ApplyResultStatus Status { get; }

        public ApplyType ApplyType { get; }

        public ApplyFriendResult(string applyId, ApplyResultStatus status,ApplyType applyType)
            : base(AddressBookTags.ApplyAddressResult)
        {
            Status = status;
            ApplyId = applyId;
            ApplyType = applyType;
            AddMessage(AddressBookTags.ApplyId, new StringElement(applyId));
            // Both enums travel as their int values and are cast back on reading, so their numeric
            // values must match on both ends.
            AddMessage(AddressBookTags.ApplyResultStatus, new IntegerElement((int)status));
            AddMessage(AddressBookTags.ApplyType, new IntegerElement((int)applyType));
        }

        private ApplyFriendResult(Message message)
            : base(message)
        {
            ApplyId = GetElement<StringElement>(AddressBookTags.ApplyId).Value;
            Status = (ApplyResultStatus)GetElement<IntegerElement>(AddressBookTags.ApplyResultStatus).Value;
            ApplyType = (ApplyType)GetElement<IntegerElement>(AddressBookTags.ApplyType).Value;
        }

        public static ApplyFriendResult Convert(Message message)
        {
            if (message.Tag != AddressBookTags.ApplyAddressResult)
                return null;
            return new ApplyFriendResult(message);
        }
    }
}
