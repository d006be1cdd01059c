/*
 * Carries one group id as a dictionary message tagged DismissGroup. The public constructor writes
 * the id. Convert returns null for any other tag; otherwise the private constructor reads the id
 * back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    public class DismissGroupRequest : DictionaryMessage
    {
        public string GroupId { get; }

        public DismissGroupRequest(string groupId)
            : base(AddressBookTags.DismissGroup)
        {
            GroupId = groupId;
            AddMessage(AddressBookTags.GroupId, new StringElement(groupId));
        }

        private DismissGroupRequest(Message message)
            : base(message)
        {
            GroupId = GetElement<StringElement>(AddressBookTags.GroupId).Value;
        }

        public static DismissGroupRequest Convert(Message message)
        {
            if (message.Tag != AddressBookTags.DismissGroup)
                return null;
            return new DismissGroupRequest(message);
        }
    }
}
