/*
 * Carries one group id as a dictionary message tagged CreateGroupResult. The public constructor
 * writes the id. Convert returns null for any other tag; otherwise the id is read back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    public class CreateGroupResult : DictionaryMessage
    {
        public string GroupId { get; }

        public CreateGroupResult(string groupId)
            : base(AddressBookTags.CreateGroupResult)
        {
            GroupId = groupId;
            AddMessage(AddressBookTags.GroupId, new StringElement(groupId));
        }

        private CreateGroupResult(Message message)
            : base(message)
        {
            GroupId = GetElement<StringElement>(AddressBookTags.GroupId).Value;
        }

        public static CreateGroupResult Convert(Message message)
        {
            if (message.Tag != AddressBookTags.CreateGroupResult)
                return null;
            return new CreateGroupResult(message);
        }
    }
}
