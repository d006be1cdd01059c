/*
 * Sends an account id and a list of contact ids in a GetApplyFormsRequest message. Each contact id
 * is written as its own string element tagged ContactId inside the ContactIds list. Reading takes
 * every entry's element back as a string, so the two constructors must keep this layout in step.
 * Convert checks the tag before reading.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
	public class GetApplyFormsRequest : DictionaryMessage
	{
		#region Public Properties

		public string AccountId { get; }

		public IEnumerable<string> ContactIds { get; }

		#endregion

		#region Public Constructors

		public GetApplyFormsRequest(string accountId, IEnumerable<string> contactIds) 
			: base(AddressBookTags.GetApplyFormsRequest)
		{
			AccountId = accountId;
			// ToArray enumerates the caller's sequence once, so later changes to that sequence
			// reach neither the property nor the list.
			ContactIds = contactIds.ToArray();
			var list = new ListElement();
			foreach (var id in ContactIds)
			{
				list.AddMessage(AddressBookTags.ContactId, new StringElement(id));
			}

			AddMessage(AddressBookTags.AccountId, new StringElement(AccountId));
			AddMessage(AddressBookTags.ContactIds, list);
		}

		#endregion

		#region Private Constructers

		private GetApplyFormsRequest(Message message)
			: base(message)
		{
			AccountId = GetElement<StringElement>(AddressBookTags.AccountId).Value;
			// An entry whose element is not a StringElement makes this cast throw
			// InvalidCastException.
			ContactIds = GetElement<ListElement>(AddressBookTags.ContactIds).Value
				.Select(x => ((StringElement) x.Element).Value).ToArray();
		}

		#endregion

		#region Public Static Methods

		public static GetApplyFormsRequest Convert(Message message)
		{
			if (message.Tag != AddressBookTags.GetApplyFormsRequest)
			{
				return null;
			}

			return new GetApplyFormsRequest(message);
		}

		#endregion
	}
}
