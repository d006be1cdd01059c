/*
 * Builds and decodes a user password change request, with a user id and a password stored as
 * string elements. The message constructor is private, so decoding goes through Convert, which
 * returns null unless the tag is ChangeUserPassword.
 */
using Alsaren.vCloud.Protocol.Messages;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
	class ChangeUserPasswordRequest : DictionaryMessage
	{
		public string Id { get; }
		public string Password { get; }

		public ChangeUserPasswordRequest(string userId, string password)
			: base(AdminTags.ChangeUserPassword)
		{
			Id = userId;
			this.AddMessage(AdminTags.ID, new StringElement(userId));
			Password = password;
			this.AddMessage(AdminTags.Password, new StringElement(password));
		}

		private ChangeUserPasswordRequest(Message message)
			: base(message)
		{
			Id = GetElement<StringElement>(AdminTags.ID).Value;
			Password = GetElement<StringElement>(AdminTags.Password).Value;
		}

		public static ChangeUserPasswordRequest Convert(Message message)
		{
			if (message.Tag != AdminTags.ChangeUserPassword) return null;

			return new ChangeUserPasswordRequest(message);
		}
	}
}
