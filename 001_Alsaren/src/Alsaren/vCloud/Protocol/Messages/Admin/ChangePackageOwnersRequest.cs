/*
 * Builds and decodes a request pairing one id with a list of admin ids. Each value is kept as a
 * property and also written as a tagged element. The message constructor reads them back, and
 * Convert decodes only messages carrying the matching tag, returning null otherwise.
 */
using System.Collections.Generic;
using Alsaren.vCloud.Protocol.Messages;
using Alsaren.IUS.Common.Transfer;
using System.Linq;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
	class ChangePackageOwnersRequest : DictionaryMessage
	{
		public string Id { get; }
		public IReadOnlyList<string> AdminIds { get; }

		public ChangePackageOwnersRequest(string adminId, IEnumerable<string> adminIds)
			: base(AdminTags.ChangeDiagnosisPackageOwnersRequest)
		{
			Id = adminId;
			this.AddMessage(AdminTags.ID, new StringElement(adminId));
			// The ids are copied, so later changes to the caller's collection leave AdminIds
			// unchanged.
			AdminIds = new List<string>(adminIds);
			ListElement admins = new ListElement();
			foreach (string admin in adminIds)
				admins.AddMessage(AdminTags.AdminId, new StringElement(admin));
			this.AddMessage(AdminTags.AdminIds, admins);
		}

		public ChangePackageOwnersRequest(Message message)
			: base(message)
		{
			Id = GetElement<StringElement>(AdminTags.ID).Value;
			AdminIds = new List<string>(GetElement<ListElement>(AdminTags.AdminIds).Value.Select(x => ((StringElement)x.Element).Value));
		}

		public static ChangePackageOwnersRequest Convert(Message message)
		{
			if (message.Tag != AdminTags.ChangeDiagnosisPackageOwnersRequest) return null;

			return new ChangePackageOwnersRequest(message);
		}
	}
}
