/*
 * Carries a group id and a new group name as a dictionary message tagged ChangeGroupName. The
 * public constructor writes both as string elements. Convert returns null for any other tag;
 * otherwise the private constructor reads both back by the same tags.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    internal class ChangeGroupNameRequest : DictionaryMessage
    {
        public string GroupId { get; }

        public string GroupName { get; }

        public ChangeGroupNameRequest(string groupId, string groupName)
            : base(AddressBookTags.ChangeGroupName)
        {
            GroupId = groupId;
            AddMessage(AddressBookTags.GroupId, new StringElement(groupId));
            GroupName = groupName;
            // The name is written as given, with no check on emptiness or length.
            AddMessage(AddressBookTags.GroupName, new StringElement(groupName));
        }

        private ChangeGroupNameRequest(Message message)
            : base(message)
        {
            GroupId = GetElement<StringElement>(AddressBookTags.GroupId).Value;
            GroupName = GetElement<StringElement>(AddressBookTags.GroupName).Value;
        }

        public static ChangeGroupNameRequest Convert(Message message)
        {
            if (message.Tag != AddressBookTags.ChangeGroupName)
                return null;
            return new ChangeGroupNameRequest(message);
        }
    }
}
