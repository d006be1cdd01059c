/*
 * Asks for a user address's details by id, storing the id as a string under the AddressId tag. The
 * public constructor writes the id. Convert checks for the GetUserAddressDetail tag, returning
 * null on any other, and reads the id back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
	internal class GetUserAddressDetailRequest : DictionaryMessage
	{
		#region Public Properties

		public string AddressId { get; }

		#endregion

		#region Public Constructors

		public GetUserAddressDetailRequest(string addressId)
			: base(AddressBookTags.GetUserAddressDetail)
		{
			AddressId = addressId;

			// The result message uses this same AddressId key for the id.
			AddMessage(AddressBookTags.AddressId, new StringElement(addressId));
		}

        #endregion

        #region Private Constructers

        private GetUserAddressDetailRequest(Message message)
			: base(message)
		{
			AddressId = GetElement<StringElement>(AddressBookTags.AddressId).Value;
		}

		#endregion

		#region Public Static Methods

		public static GetUserAddressDetailRequest Convert(Message message)
		{
			if (message.Tag != AddressBookTags.GetUserAddressDetail)
			{
				return null;
			}

			return new GetUserAddressDetailRequest(message);
		}

		#endregion
	}
}
