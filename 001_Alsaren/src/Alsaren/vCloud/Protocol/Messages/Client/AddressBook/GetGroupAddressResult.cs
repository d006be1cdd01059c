/*
 * Wraps one group address message inside a GetGroupAddressResult message. The public constructor
 * embeds it directly. The message constructor, reached through Convert after a tag check, looks it
 * up under the GroupAddress tag and converts it back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
	internal class GetGroupAddressResult : DictionaryMessage
	{
		#region Public Properties

		public GroupAddressMessage GroupAddress { get; }

		#endregion

		#region Public Constructors

		public GetGroupAddressResult(GroupAddressMessage groupAddress)
			: base(AddressBookTags.GetGroupAddressResult)
		{
			GroupAddress = groupAddress;
			// No key is passed here, so the reader finds it only if the group address message
			// itself carries the GroupAddress tag.
			AddMessage(groupAddress);
		}

		#endregion

		#region Private Constructers

		private GetGroupAddressResult(Message message)
			: base(message)
		{
			GroupAddress = GroupAddressMessage.Convert(GetMessage(AddressBookTags.GroupAddress));
		}

		#endregion

		#region Public Static Methods

		public static GetGroupAddressResult Convert(Message message)
		{
			if (message.Tag != AddressBookTags.GetGroupAddressResult)
			{
				return null;
			}

			return new GetGroupAddressResult(message);
		}

		#endregion
	}
}
