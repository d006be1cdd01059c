/*
 * Pairs a user id with a list of system message ids in a GetSystemMessagesReply message. The user
 * id goes under UserAddressId, and each message id is written as a string element tagged
 * SystemMessageId inside the MessageIds list. Convert checks the tag, and the message constructor
 * reads both back.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
	internal class GetSystemMessagesReply : DictionaryMessage
	{
		#region Public Properties

		public string UserId { get; }

		public IReadOnlyList<string> MessageIds { get; }

		#endregion

		#region Public Constructors

		public GetSystemMessagesReply(string userId, string[] messageIds)
			: base(AddressBookTags.GetSystemMessagesReply)
		{
			UserId = userId;
			AddMessage(AddressBookTags.UserAddressId, new StringElement(userId));

			// Copies the array, so later changes the caller makes to it do not reach MessageIds; a
			// null array throws ArgumentNullException here.
			MessageIds = new List<string>(messageIds);

			var list = new ListElement();
			foreach (var messageId in messageIds)
			{
				list.AddMessage(AddressBookTags.SystemMessageId, new StringElement(messageId));
			}

			AddMessage(AddressBookTags.MessageIds, list);
		}

        #endregion

        #region Private Constructers

        private GetSystemMessagesReply(Message message)
			: base(message)
		{
			UserId = GetElement<StringElement>(AddressBookTags.UserAddressId).Value;
		    // Each list entry's element is cast to StringElement, matching how the public
		    // constructor writes the ids.
		    MessageIds = new List<string>(GetElement<ListElement>(AddressBookTags.MessageIds).Value.Select(x => ((StringElement) x.Element).Value).ToArray());
        }

		#endregion

		#region Public Static Methods

		public static GetSystemMessagesReply Convert(Message message)
		{
			if (message.Tag != AddressBookTags.GetSystemMessagesReply)
			{
				return null;
			}

			return new GetSystemMessagesReply(message);
		}

		#endregion
	}
}
