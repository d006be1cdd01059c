/*
 * Returns a list of contact ids in a GetApplyFormsResult message, laid out like the request's
 * ContactIds list with one string element tagged ContactId per id. The public constructor copies
 * the ids into an array and writes them. Convert checks the tag and rebuilds the array from a
 * received message.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
	public class GetApplyFormsResult : DictionaryMessage
	{
		#region Public Properties

		public IEnumerable<string> ContactIds { get; }

		#endregion

		#region Public Constructors

		public GetApplyFormsResult(IEnumerable<string> contactIds) 
			: base(AddressBookTags.GetApplyFormsResult)
		{
			ContactIds = contactIds.ToArray();
			var list = new ListElement();
			foreach (var id in ContactIds)
			{
				list.AddMessage(AddressBookTags.ContactId, new StringElement(id));
			}

			AddMessage(AddressBookTags.ContactIds, list);
		}

		#endregion

		#region Private Constructers

		private GetApplyFormsResult(Message message)
			: base(message)
		{
			// An entry whose element is not a StringElement makes this cast throw
			// InvalidCastException.
			ContactIds = GetElement<ListElement>(AddressBookTags.ContactIds).Value
				.Select(x => ((StringElement) x.Element).Value).ToArray();
		}

		#endregion

		#region Public Static Methods

		public static GetApplyFormsResult Convert(Message message)
		{
			if (message.Tag != AddressBookTags.GetApplyFormsResult)
			{
				return null;
			}

			return new GetApplyFormsResult(message);
		}

		#endregion
	}
}
