/*
 * Builds and decodes a result saying a maximum limit was exceeded, carrying the limit as a string
 * under MaxLimitValue. Convert returns null unless the tag is ExccedMaxLimit.
 */
using Alsaren.vCloud.Protocol.Messages;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
	class ExccedMaxLimitResult : DictionaryMessage
	{
		/// <summary>
		/// The limit is kept as text, so callers needing a number must parse it.
		/// </summary>
		public string MaxLimitValue { get; }

		public ExccedMaxLimitResult(string maxLimitValue) : base(AdminTags.ExccedMaxLimit)
		{
			MaxLimitValue = maxLimitValue;
			this.AddMessage(AdminTags.MaxLimitValue, new StringElement(maxLimitValue));
		}

		public ExccedMaxLimitResult(Message message) : base(message)
		{
			MaxLimitValue = GetElement<StringElement>(AdminTags.MaxLimitValue).Value;
		}

		public static ExccedMaxLimitResult Convert(Message message)
		{
			if (message.Tag != AdminTags.ExccedMaxLimit) return null;

			return new ExccedMaxLimitResult(message);
		}
	}
}
