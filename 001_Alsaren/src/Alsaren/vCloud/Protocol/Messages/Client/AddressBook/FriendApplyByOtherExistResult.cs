/*
 * Carries a single apply id as a string element under the ApplyId tag. The public constructor
 * writes it for sending, and Convert reads it back from a received message, returning null when
 * the message has any other tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
	internal class FriendApplyByOtherExistResult : DictionaryMessage
	{
		public string ApplyId { get; }

		#region Public Constructors

		public FriendApplyByOtherExistResult(string applyId)
			: base(AddressBookTags.FriendApplyByOtherExistResult)
		{
			ApplyId = applyId;

			AddMessage(AddressBookTags.ApplyId, new StringElement(applyId));
		}

		#endregion

		#region Private Constructers

		private FriendApplyByOtherExistResult(Message message)
			: base(message)
		{
			// Reads the same ApplyId key that the public constructor writes.
			ApplyId = GetElement<StringElement>(AddressBookTags.ApplyId).Value;
		}

		#endregion

		#region Public Static Methods

		public static FriendApplyByOtherExistResult Convert(Message message)
		{
			if (message.Tag != AddressBookTags.FriendApplyByOtherExistResult)
			{
				return null;
			}

			return new FriendApplyByOtherExistResult(message);
		}

		#endregion
	}
}
