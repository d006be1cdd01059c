/*
 * Carries only an application id as a dictionary message tagged ApplyNotAvailableNotification. The
 * public constructor writes the id under the ApplyId tag. Convert returns null for any other tag;
 * otherwise the private constructor reads the id back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    internal class ApplyNotAvailableNotification : DictionaryMessage
    {
        public string ApplyId { get; }

        public ApplyNotAvailableNotification(string applyId)
            : base(AddressBookTags.ApplyNotAvailableNotification)
        {
            ApplyId = applyId;
            AddMessage(AddressBookTags.ApplyId, new StringElement(applyId));
        }

        private ApplyNotAvailableNotification(Message message)
            : base(message)
        {
            ApplyId = GetElement<StringElement>(AddressBookTags.ApplyId).Value;
        }

        public static ApplyNotAvailableNotification Convert(Message message)
        {
            if (message.Tag != AddressBookTags.ApplyNotAvailableNotification)
                return null;
            return new ApplyNotAvailableNotification(message);
        }
    }
}
