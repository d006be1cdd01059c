/*
 * Builds and decodes a duplicate registration name result that carries no elements. The message
 * tag alone conveys the outcome, and Convert returns null for any other tag.
 */
using Alsaren.vCloud.Protocol.Messages;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
	class DuplicatedRegistNameResult : DictionaryMessage
	{
		public DuplicatedRegistNameResult() : base(AdminTags.DuplicatedRegistName) { }

		public DuplicatedRegistNameResult(Message message) : base(message) { }

		public static DuplicatedRegistNameResult Convert(Message message)
		{
			if (message.Tag != AdminTags.DuplicatedRegistName) return null;

			return new DuplicatedRegistNameResult(message);
		}
	}
}
