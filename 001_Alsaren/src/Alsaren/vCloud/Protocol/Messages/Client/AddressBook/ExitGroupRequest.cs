/*
 * Carries a member id and a group id as a dictionary message tagged ExitGroup. The member id is
 * stored under the UserAddressId tag, so a reader must look it up there. Convert returns null for
 * any other tag; otherwise both ids are read back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    public class ExitGroupRequest : DictionaryMessage
    {
        public string MemberId { get; }

        public string GroupId { get; }

        public ExitGroupRequest(string memberId, string groupId)
            : base(AddressBookTags.ExitGroup)
        {
            MemberId = memberId;
            AddMessage(AddressBookTags.UserAddressId, new StringElement(memberId));
            GroupId = groupId;
            AddMessage(AddressBookTags.GroupId, new StringElement(groupId));
        }

        private ExitGroupRequest(Message message)
            : base(message)
        {
            MemberId = GetElement<StringElement>(AddressBookTags.UserAddressId).Value;
            GroupId = GetElement<StringElement>(AddressBookTags.GroupId).Value;
        }

        public static ExitGroupRequest Convert(Message message)
        {
            if (message.Tag != AddressBookTags.ExitGroup)
                return null;
            return new ExitGroupRequest(message);
        }
    }

    
}
