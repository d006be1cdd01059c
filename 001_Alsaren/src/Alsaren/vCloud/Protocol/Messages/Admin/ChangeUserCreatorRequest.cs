/*
 * Builds and decodes a request carrying an id and a new admin name. Convert returns null for any
 * tag other than ChangeUserCreateAdmin.
 */
using Alsaren.vCloud.Protocol.Messages;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
	class ChangeUserCreatorRequest : DictionaryMessage
	{
		public string Id { get; }
		public string NewAdmin { get; }

		public ChangeUserCreatorRequest(string adminId, string newAdmin)
			: base(AdminTags.ChangeUserCreateAdmin)
		{
			Id = adminId;
			this.AddMessage(AdminTags.ID, new StringElement(adminId));
			NewAdmin = newAdmin;
			// NewAdmin is written under the AccountName tag rather than a tag of its own, and it
			// is read back from that same tag.
			this.AddMessage(AdminTags.AccountName, new StringElement(newAdmin));
		}

		public ChangeUserCreatorRequest(Message message)
			: base(message)
		{
			Id = GetElement<StringElement>(AdminTags.ID).Value;
			NewAdmin = GetElement<StringElement>(AdminTags.AccountName).Value;
		}

		public static ChangeUserCreatorRequest Convert(Message message)
		{
			if (message.Tag != AdminTags.ChangeUserCreateAdmin) return null;

			return new ChangeUserCreatorRequest(message);
		}
	}
}
