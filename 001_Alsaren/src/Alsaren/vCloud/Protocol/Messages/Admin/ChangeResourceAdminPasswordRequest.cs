/*
 * Builds and decodes a request carrying an admin id and a new password, both as string elements
 * under the ID and Password tags. Convert returns null unless the tag is ChangeAdminPassword.
 */
using Alsaren.vCloud.Protocol.Messages;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
	class ChangeResourceAdminPasswordRequest : DictionaryMessage
	{
		public string Id { get; }
		public string Password { get; }

		public ChangeResourceAdminPasswordRequest(string adminId, string password)
			: base(AdminTags.ChangeAdminPassword)
		{
			Id = adminId;
			this.AddMessage(AdminTags.ID, new StringElement(adminId));
			Password = password;
			this.AddMessage(AdminTags.Password, new StringElement(password));
		}

		/// <summary>
		/// Reads both values back by tag, so a message built elsewhere must contain both elements.
		/// </summary>
		public ChangeResourceAdminPasswordRequest(Message message)
			: base(message)
		{
			Id = GetElement<StringElement>(AdminTags.ID).Value;
			Password = GetElement<StringElement>(AdminTags.Password).Value;
		}

		public static ChangeResourceAdminPasswordRequest Convert(Message message)
		{
			if (message.Tag != AdminTags.ChangeAdminPassword) return null;

			return new ChangeResourceAdminPasswordRequest(message);
		}
	}
}
