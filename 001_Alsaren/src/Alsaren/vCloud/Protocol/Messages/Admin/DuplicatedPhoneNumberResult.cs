/*
 * Builds and decodes a duplicate phone number result under the DuplicatedPhoneNumber tag. Its
 * payload matches the duplicate name result: a DuplicatedNameCategory cast to int, stored under
 * DuplicatedNameType and read back as an int.
 */
using Alsaren.vCloud.Protocol.Messages;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
	class DuplicatedPhoneNumberResult : DictionaryMessage
	{
		/// <summary>
		/// Holds the raw enum integer, not the enum itself.
		/// </summary>
		public int DuplicatedNameCategory { get; private set; }

		public DuplicatedPhoneNumberResult(DuplicatedNameCategory category) : base(AdminTags.DuplicatedPhoneNumber)
		{
			DuplicatedNameCategory = (int)category;
			this.AddMessage(AdminTags.DuplicatedNameType, new IntegerElement((int)category));
		}

		public DuplicatedPhoneNumberResult(Message message) : base(message)
		{
			DuplicatedNameCategory = GetElement<IntegerElement>(AdminTags.DuplicatedNameType).Value;
		}

		public static DuplicatedPhoneNumberResult Convert(Message message)
		{
			if (message.Tag != AdminTags.DuplicatedPhoneNumber) return null;

			return new DuplicatedPhoneNumberResult(message);
		}
	}
}
