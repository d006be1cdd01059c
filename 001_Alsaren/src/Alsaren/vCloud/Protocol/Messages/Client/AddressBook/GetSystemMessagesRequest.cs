/*
 * Asks for the system messages of one user, storing the target user id as a string under the
 * TargetUserId tag. The public constructor writes it, and Convert reads it back only from a
 * message tagged GetSystemMessages.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
	internal class GetSystemMessagesRequest : DictionaryMessage
	{
		#region Public Properties

		public string TargetUserId { get; }

		#endregion

		#region Public Constructors

		public GetSystemMessagesRequest(string targetUserId)
			: base(AddressBookTags.GetSystemMessages)
		{
			TargetUserId = targetUserId;

			AddMessage(AddressBookTags.TargetUserId, new StringElement(targetUserId));
		}

        #endregion

        #region Private Constructers

        private GetSystemMessagesRequest(Message message)
			: base(message)
		{
			// Reads the same TargetUserId key that the public constructor writes.
			TargetUserId = GetElement<StringElement>(AddressBookTags.TargetUserId).Value;
		}

		#endregion

		#region Public Static Methods

		public static GetSystemMessagesRequest Convert(Message message)
		{
			if (message.Tag != AddressBookTags.GetSystemMessages)
			{
				return null;
			}

			return new GetSystemMessagesRequest(message);
		}

		#endregion
	}
}
