/*
 * Builds and reads a request that names a group and two lists of member ids, one to add and one to
 * remove. The public constructor keeps each list as a read-only copy. It writes each one as a list
 * element whose entries are string elements tagged UserAddressId. The private constructor, reached
 * through Convert after a tag check, turns each list element back into strings.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    internal class ChangeGroupMembersRequest : DictionaryMessage
    {
        public string GroupId { get; }

        public IReadOnlyList<string> AddMemberIds { get; private set; }

        public IReadOnlyList<string> RemoveMemberIds { get; private set; }


        public ChangeGroupMembersRequest(string groupId, IEnumerable<string> addMemberIds, IEnumerable<string> removeMemberIds)
            : base(AddressBookTags.ChangeGroupMembers)
        {
            GroupId = groupId;
            AddMessage(AddressBookTags.GroupId, new StringElement(groupId));

            // Reuses the input when it is already a list, so the sequence is enumerated only once;
            // otherwise it is materialised. A null sequence makes ToList throw here.
            var addMembers = addMemberIds as IList<string> ?? addMemberIds.ToList();
            // The property holds its own copy, so later changes to the caller's list do not reach
            // it.
            AddMemberIds = new List<string>(addMembers.ToList());
            var addMemberIdElement = new ListElement();
            foreach (var memberId in addMembers)
            {
                addMemberIdElement.AddMessage(AddressBookTags.UserAddressId, new StringElement(memberId));
            }
            AddMessage(AddressBookTags.AddMemberIds, addMemberIdElement);

            var removeMembers = removeMemberIds as IList<string> ?? removeMemberIds.ToList();
            RemoveMemberIds = new List<string>(removeMembers.ToList());
            var removeMemberIdElement = new ListElement();
            foreach (var memberId in removeMembers)
            {
                removeMemberIdElement.AddMessage(AddressBookTags.UserAddressId, new StringElement(memberId));
            }
            AddMessage(AddressBookTags.RemoveMemberIds, removeMemberIdElement);
        }

        private ChangeGroupMembersRequest(Message message)
            : base(message)
        {
            GroupId = GetElement<StringElement>(AddressBookTags.GroupId).Value;
            // Each entry's element is cast to StringElement, so an entry of another element type
            // throws InvalidCastException. A list element with no entries yields an empty list.
            AddMemberIds = new List<string>(GetElement<ListElement>(AddressBookTags.AddMemberIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
            RemoveMemberIds = new List<string>(GetElement<ListElement>(AddressBookTags.RemoveMemberIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        public static ChangeGroupMembersRequest Convert(Message message)
        {
            if (message.Tag != AddressBookTags.ChangeGroupMembers)
                return null;
            return new ChangeGroupMembersRequest(message);
        }
    }
}
