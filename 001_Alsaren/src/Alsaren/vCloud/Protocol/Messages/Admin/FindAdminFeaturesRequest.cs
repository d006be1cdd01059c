using Alsaren.vCloud.Protocol.Messages;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
	/// <summary>
	/// Request naming one administrator whose features are wanted; the id travels under the AdminId
	/// tag, not ID.
	/// </summary>
	class FindAdminFeaturesRequest : DictionaryMessage
	{
		public string AdminId { get; }

		public FindAdminFeaturesRequest(string adminId) : base(AdminTags.FindAdminFeaturesRequest)
		{
			AdminId = adminId;
			this.AddMessage(AdminTags.AdminId, new StringElement(adminId));
		}

		private FindAdminFeaturesRequest(Message message) : base(message)
		{
			AdminId = GetElement<StringElement>(AdminTags.AdminId).Value;
		}

		/// <summary>
		/// Returns null when the tag differs, so callers can try several Convert methods in turn.
		/// </summary>
		public static FindAdminFeaturesRequest Convert(Message message)
		{
			if (message.Tag != AdminTags.FindAdminFeaturesRequest) return null;

			return new FindAdminFeaturesRequest(message);
		}
	}
}
