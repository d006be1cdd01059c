/*
 * Builds and decodes a result reporting which category of name was duplicated. The enum is stored
 * as a plain integer under DuplicatedNameType and exposed as an int, so readers compare it against
 * the enum cast to int.
 */
using Alsaren.vCloud.Protocol.Messages;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
	class DuplicatedNameResult : DictionaryMessage
	{
		public int DuplicatedNameCategory { get; private set; }

		public DuplicatedNameResult(DuplicatedNameCategory category) : base(AdminTags.DuplicatedNameResult)
		{
			DuplicatedNameCategory = (int)category;
			this.AddMessage(AdminTags.DuplicatedNameType, new IntegerElement((int)category));
		}

		public DuplicatedNameResult(Message message) : base(message)
		{
			DuplicatedNameCategory = GetElement<IntegerElement>(AdminTags.DuplicatedNameType).Value;
		}

		public static DuplicatedNameResult Convert(Message message)
		{
			if (message.Tag != AdminTags.DuplicatedNameResult) return null;

			return new DuplicatedNameResult(message);
		}
	}
}
