/*
 * Builds and decodes a result wrapping one admin record. Building adds the record as a nested
 * message, and decoding fetches the AdminInfo message and converts it. Convert accepts only the
 * FindAdmin tag.
 */
using Alsaren.vCloud.Protocol.Messages;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
	class FindAdminResult : DictionaryMessage
	{
		public AdminInfoMessage AdminInfoMessage { get; }

		public FindAdminResult(AdminInfoMessage adminInfo) : base(AdminTags.FindAdmin)
		{
			AdminInfoMessage = adminInfo;
			this.AddMessage(AdminInfoMessage);

		}
		public FindAdminResult(Message message) : base(message)
		{
			AdminInfoMessage = Alsaren.vCloud.Protocol.Messages.Admin.AdminInfoMessage.Convert(GetMessage(AdminTags.AdminInfo));
		}

		public static FindAdminResult Convert(Message message)
		{
			if (message.Tag != AdminTags.FindAdmin) return null;

			return new FindAdminResult(message);
		}
	}
}
