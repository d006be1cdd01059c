/*
 * Holds a mixed list of user and group address entries under the Addresses tag. The parameterless
 * constructor registers an empty list that AddAddress fills. The message constructor, used by
 * Convert, binds the received list instead. Addresses sorts entries back into typed objects on
 * each read.
 */
using System.Collections.Generic;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
	internal class GetAddressesResult : DictionaryMessage
	{
		#region Public Properties

		public IReadOnlyList<AddressBaseMessagee> Addresses
		{
			get
			{
				// Each stored entry is tried first as a user address and then as a group address.
				// An entry that neither Convert accepts is skipped, and an entry accepted by both
				// would be added twice.
				var result = new List<AddressBaseMessagee>();
				foreach (var message in _addresses.Value)
				{
					var userAddress = UserAddressMessage.Convert(message);
					if (userAddress != null)
						result.Add(userAddress);

					var groupAddress = GroupAddressMessage.Convert(message);
					if (groupAddress != null)
						result.Add(groupAddress);
				}
				return new List<AddressBaseMessagee>(result);
			}
		}

		#endregion

		#region Private Fields

		private readonly ListElement _addresses = new ListElement();

		#endregion

		#region Public Constructors

		public GetAddressesResult()
			: base(AddressBookTags.GetAddressesResult)
		{
			AddMessage(AddressBookTags.Addresses, _addresses);
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Any address message is accepted here; on reading, only entries that one of the two
		/// Convert calls accepts come back.
		/// </summary>
		public void AddAddress(AddressBaseMessagee address)
		{
			_addresses.AddMessage(address);
		}

		#endregion

		#region Private Constructers

		private GetAddressesResult(Message message)
			: base(message)
		{
			_addresses = GetElement<ListElement>(AddressBookTags.Addresses);
		}

		#endregion

		#region Public Static Methods

		public static GetAddressesResult Convert(Message message)
		{
			if (message.Tag != AddressBookTags.GetAddressesResult)
			{
				return null;
			}

			return new GetAddressesResult(message);
		}

		#endregion
	}
}
