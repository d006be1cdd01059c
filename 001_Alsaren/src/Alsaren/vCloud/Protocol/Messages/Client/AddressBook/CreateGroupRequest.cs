/*
 * Carries a new group's name, creator id and initial member ids as a dictionary message tagged
 * CreateGroup. The public constructor copies the ids into MemberIds and writes them under
 * AddMemberIds as a list element of UserAddressId string elements. Convert checks the tag, and the
 * private constructor rebuilds all three values.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    public class CreateGroupRequest : DictionaryMessage
    {
        public string Name { get; }

        public string CreateUserId { get; }

        /// <summary>
        /// The setter is public, so the list can be replaced after construction while the written
        /// list element stays unchanged.
        /// </summary>
        public IReadOnlyList<string> MemberIds { get; set; }


        public CreateGroupRequest( string name, string createUserId, string[] memberIds)
            : base(AddressBookTags.CreateGroup)
        {
            Name = name;
            CreateUserId = createUserId;
            // A null array throws here, before any element is written.
            MemberIds = new List<string>(memberIds); 
            AddMessage(AddressBookTags.GroupName, new StringElement(name));
            AddMessage(AddressBookTags.CreatorId, new StringElement(createUserId));

            var addMemberIdElement = new ListElement();
            foreach (var memberId in memberIds)
            {
                addMemberIdElement.AddMessage(AddressBookTags.UserAddressId, new StringElement(memberId));
            }
            AddMessage(AddressBookTags.AddMemberIds, addMemberIdElement);
        }

        private CreateGroupRequest(Message message)
            : base(message)
        {
            Name = GetElement<StringElement>(AddressBookTags.GroupName).Value;
            CreateUserId = GetElement<StringElement>(AddressBookTags.CreatorId).Value;
            MemberIds = new List<string>(GetElement<ListElement>(AddressBookTags.AddMemberIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        public static CreateGroupRequest Convert(Message message)
        {
            if (message.Tag != AddressBookTags.CreateGroup)
                return null;
            return new CreateGroupRequest(message);
        }
    }
}
