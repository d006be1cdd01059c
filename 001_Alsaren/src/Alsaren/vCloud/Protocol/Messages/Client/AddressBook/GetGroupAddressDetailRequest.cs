/*
 * Asks for a group address's details by id, storing the id as a string under the GroupAddressId
 * tag. The public constructor writes it, and Convert reads it back only from a message tagged
 * GetGroupAddressDetail, returning null otherwise.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
	public class GetGroupAddressDetailRequest : DictionaryMessage
	{
		#region Public Properties

		public string AddressId { get; }

		#endregion

		#region Public Constructors

		public GetGroupAddressDetailRequest(string addressId)
			: base(AddressBookTags.GetGroupAddressDetail)
		{
			AddressId = addressId;

			AddMessage(AddressBookTags.GroupAddressId, new StringElement(addressId));
		}

        #endregion

        #region Private Constructers

        private GetGroupAddressDetailRequest(Message message)
			: base(message)
		{
			// Reads the same GroupAddressId key that the public constructor writes.
			AddressId = GetElement<StringElement>(AddressBookTags.GroupAddressId).Value;
		}

		#endregion

		#region Public Static Methods

		public static GetGroupAddressDetailRequest Convert(Message message)
		{
			if (message.Tag != AddressBookTags.GetGroupAddressDetail)
			{
				return null;
			}

			return new GetGroupAddressDetailRequest(message);
		}

		#endregion
	}
}
