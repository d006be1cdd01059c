/*
 * Packs a set of contact messages and the requesting user's id into a
 * GetAccountsByPhoneNumbersRequest message. The first constructor copies the contacts into a new
 * list element and stores the id under the UserAddressId tag. The message constructor, which
 * Convert calls after checking the tag, binds both back. Contacts decodes the stored list again on
 * each access.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
	internal class GetAccountsByPhoneNumbersRequest : DictionaryMessage
	{
		#region Public Properties

		/// <summary>
		/// Returns one ContactMessage.Convert result per stored entry, in list order, in a new list
		/// on every call.
		/// </summary>
		public List<ContactMessage> Contacts => _contactMessages.Value.Select(ContactMessage.Convert).ToList();

		public string CurrentUserId { get; }

		#endregion

		#region Private Fields

		private readonly ListElement _contactMessages;

		#endregion

		#region Public Constructors

		public GetAccountsByPhoneNumbersRequest(IEnumerable<ContactMessage> contactMessages, string currentUserId)
			: base(AddressBookTags.GetAccountsByPhoneNumbersRequest)
		{
			CurrentUserId = currentUserId;

			_contactMessages = new ListElement();
			// The caller's sequence is enumerated once here; an empty sequence still produces an
			// empty list that is added to the message.
			foreach (var contactMessage in contactMessages)
			{
				_contactMessages.AddMessage(contactMessage);
			}

			AddMessage(AddressBookTags.UserAddressId, new StringElement(CurrentUserId));
			AddMessage(AddressBookTags.Contacts, _contactMessages);
		}

        public GetAccountsByPhoneNumbersRequest(Message message)
			: base(message)
		{
			_contactMessages = GetElement<ListElement>(AddressBookTags.Contacts);
			// The id is read under UserAddressId, the same key the first constructor uses for
			// CurrentUserId.
			CurrentUserId = GetElement<StringElement>(AddressBookTags.UserAddressId).Value;
		}

		#endregion

		#region Public Static Methods

		public static GetAccountsByPhoneNumbersRequest Convert(Message message)
		{
			if (message.Tag != AddressBookTags.GetAccountsByPhoneNumbersRequest)
			{
				return null;
			}

			return new GetAccountsByPhoneNumbersRequest(message);
		}

		#endregion
	}
}
