/*
 * Returns contact messages in a GetAccountsByPhoneNumbersResult message, using the same Contacts
 * list layout as the request but without a user id. One constructor fills the list from a sequence
 * for sending. The other, reached through Convert after a tag check, binds the list from a
 * received message.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
	internal class GetAccountsByPhoneNumbersResult : DictionaryMessage
	{
		#region Public Properties

		/// <summary>
		/// Decoded anew on each read, with one ContactMessage.Convert result per entry in stored
		/// order.
		/// </summary>
		public List<ContactMessage> Contacts => _contactMessages.Value.Select(ContactMessage.Convert).ToList();

		#endregion

		#region Private Fields

		private readonly ListElement _contactMessages;

		#endregion

		#region Public Constructors

		public GetAccountsByPhoneNumbersResult(IEnumerable<ContactMessage> contactMessages)
			: base(AddressBookTags.GetAccountsByPhoneNumbersResult)
		{
			_contactMessages = new ListElement();
			foreach (var contactMessage in contactMessages)
			{
				_contactMessages.AddMessage(contactMessage);
			}

			AddMessage(AddressBookTags.Contacts, _contactMessages);
		}

        public GetAccountsByPhoneNumbersResult(Message message)
			: base(message)
		{
			_contactMessages = GetElement<ListElement>(AddressBookTags.Contacts);
		}

		#endregion

		#region Public Static Methods

		public static GetAccountsByPhoneNumbersResult Convert(Message message)
		{
			if (message.Tag != AddressBookTags.GetAccountsByPhoneNumbersResult)
			{
				return null;
			}

			return new GetAccountsByPhoneNumbersResult(message);
		}

		#endregion
	}
}
