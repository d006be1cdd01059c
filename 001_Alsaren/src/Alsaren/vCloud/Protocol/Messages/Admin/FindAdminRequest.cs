/*
 * Builds and decodes a request for one admin by id, stored under the ID tag and read back from it.
 * Convert returns null unless the tag is FindAdmin.
 */
using Alsaren.vCloud.Protocol.Messages;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
	class FindAdminRequest : DictionaryMessage
	{
		public string AdminId { get; }

		public FindAdminRequest(string adminId) : base(AdminTags.FindAdmin)
		{
			AdminId = adminId;
			this.AddMessage(AdminTags.ID, new StringElement(adminId));
		}

		private FindAdminRequest(Message message) : base(message)
		{
			AdminId = GetElement<StringElement>(AdminTags.ID).Value;
		}

		public static FindAdminRequest Convert(Message message)
		{
			if (message.Tag != AdminTags.FindAdmin) return null;

			return new FindAdminRequest(message);
		}
	}
}
