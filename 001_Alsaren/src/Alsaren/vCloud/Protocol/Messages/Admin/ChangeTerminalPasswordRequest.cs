/*
 * Builds and decodes a request that carries a terminal id and a password as two string elements.
 * The building constructor sets each property and its element together, and the message
 * constructor reads them back. Convert returns null unless the tag is ChangeTerminalPassword.
 */
using Alsaren.vCloud.Protocol.Messages;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
	class ChangeTerminalPasswordRequest : DictionaryMessage
	{
		public string Id { get; }
		public string Password { get; }

		public ChangeTerminalPasswordRequest(string terminalId, string password)
			: base(AdminTags.ChangeTerminalPassword)
		{
			Id = terminalId;
			this.AddMessage(AdminTags.ID, new StringElement(terminalId));
			Password = password;
			this.AddMessage(AdminTags.Password, new StringElement(password));
		}

		public ChangeTerminalPasswordRequest(Message message)
			: base(message)
		{
			Id = GetElement<StringElement>(AdminTags.ID).Value;
			Password = GetElement<StringElement>(AdminTags.Password).Value;
		}

		public static ChangeTerminalPasswordRequest Convert(Message message)
		{
			if (message.Tag != AdminTags.ChangeTerminalPassword) return null;

			return new ChangeTerminalPasswordRequest(message);
		}
	}
}
