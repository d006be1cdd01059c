/*
 * Describes a group by its name, its creator and master messages, and a member list. The public
 * constructor writes the name and both nested messages at once and registers an empty members list
 * that Add fills afterward. The message constructor, used by Convert, reads all four back. Members
 * converts the entries on each read.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
	internal class GetGroupAddressDetailResult : DictionaryMessage
	{
		#region Public Properties

		public string Name { get; }

		public GroupCreatorMessage Creator { get; }

		public GroupMasterMessage Master { get; }

		/// <summary>
		/// Returns a fresh list with one UserAddressMessage.Convert result per stored member, in
		/// order.
		/// </summary>
		public IEnumerable<UserAddressMessage> Members => _members.Value.Select(x => UserAddressMessage.Convert(x)).ToList();

		#endregion

		#region Private Fields

		private readonly ListElement _members;

		#endregion

		#region Public Constructors

		public GetGroupAddressDetailResult(string groupName, GroupCreatorMessage creator, GroupMasterMessage master)
			: base(AddressBookTags.GetGroupAddressDetailResult)
		{
			Name = groupName;
			AddMessage(AddressBookTags.GroupName, new StringElement(groupName));
			Creator = creator;
			// The creator is added without an explicit key but is read back under GroupCreator, so
			// the round trip works only if the creator message carries that tag. The master and
			// GroupMaster follow the same rule.
			AddMessage(creator);
			Master = master;
			AddMessage(master);
			_members = new ListElement();
			AddMessage(AddressBookTags.GroupMembers, _members);
		}

		#endregion

		#region Private Constructers

		private GetGroupAddressDetailResult(Message message)
			: base(message)
		{
			Name = GetElement<StringElement>(AddressBookTags.GroupName).Value;
			Creator = GroupCreatorMessage.Convert(GetMessage(AddressBookTags.GroupCreator));
			Master = GroupMasterMessage.Convert(GetMessage(AddressBookTags.GroupMaster));
			_members = GetElement<ListElement>(AddressBookTags.GroupMembers);
		}

		#endregion

		#region Public Methods

		public void Add(UserAddressMessage userAddressMessage)
		{
			_members.AddMessage(userAddressMessage);
		}

		#endregion

		#region Public Static Methods

		public static GetGroupAddressDetailResult Convert(Message message)
		{
			if (message.Tag != AddressBookTags.GetGroupAddressDetailResult)
			{
				return null;
			}

			return new GetGroupAddressDetailResult(message);
		}

		#endregion
	}
}
