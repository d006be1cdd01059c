/*
 * Asks for a group address by id, written as a string under the GroupAddressId tag. It shares that
 * key with the detail request but uses the GetGroupAddress message tag, which Convert checks
 * before reading the id back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
	internal class GetGroupAddressRequest : DictionaryMessage
	{
		#region Public Properties

		public string AddressId { get; }

		#endregion

		#region Public Constructors

		public GetGroupAddressRequest(string addressId)
			: base(AddressBookTags.GetGroupAddress)
		{
			AddressId = addressId;

			AddMessage(AddressBookTags.GroupAddressId, new StringElement(addressId));
		}

		#endregion

		#region Private Constructers

		private GetGroupAddressRequest(Message message)
			: base(message)
		{
			AddressId = GetElement<StringElement>(AddressBookTags.GroupAddressId).Value;
		}

		#endregion

		#region Public Static Methods

		public static GetGroupAddressRequest Convert(Message message)
		{
			if (message.Tag != AddressBookTags.GetGroupAddress)
			{
				return null;
			}

			return new GetGroupAddressRequest(message);
		}

		#endregion
	}
}
