/*
 * Carries a list of user address entries under the Addresses tag of a FindUserAddressesResult
 * message. The parameterless constructor registers an empty list in the message, and AddAddress
 * then appends to it. Convert instead rebuilds the object from a received message and binds the
 * same list. Addresses decodes the stored entries on each read.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
	internal class FindUserAddressesResult : DictionaryMessage
	{
		#region Properties

		/// <summary>
		/// A new list is built on every access, and entries for which UserAddressMessage.Convert
		/// returns null are dropped. For example, three stored entries with one that does not
		/// convert give a list of two.
		/// </summary>
		public IReadOnlyList<UserAddressMessage> Addresses => new List<UserAddressMessage>(_addresses.Value
			.Select(UserAddressMessage.Convert).Where(userAddress => userAddress != null).ToList());

		#endregion

		#region Private Fields

		/// <summary>
		/// The initializer runs for both constructors; the message constructor replaces it with the
		/// received list.
		/// </summary>
		private readonly ListElement _addresses = new ListElement();

		#endregion

		#region Public Constructors

		public FindUserAddressesResult()
			: base(AddressBookTags.FindUserAddressesResult)
		{
			AddMessage(AddressBookTags.Addresses, _addresses);
		}

		#endregion

		#region Private Constructers

		private FindUserAddressesResult(Message message)
			: base(message)
		{
			_addresses = GetElement<ListElement>(AddressBookTags.Addresses);
		}

		#endregion

		#region Public Methods

		public void AddAddress(UserAddressMessage address)
		{
			_addresses.AddMessage(address);
		}

		#endregion

		#region Public Static Methods

		public static FindUserAddressesResult Convert(Message message)
		{
			if (message.Tag != AddressBookTags.FindUserAddressesResult)
			{
				return null;
			}

			return new FindUserAddressesResult(message);
		}

		#endregion
	}
}
