/*
 * Builds and decodes a user-group owners request: one id and an ordered list of admin ids. When
 * building, the properties and the wire elements are filled together. When decoding, they are read
 * from the ID and AdminIds elements. Convert returns null unless the tag matches.
 */
using System.Collections.Generic;
using Alsaren.vCloud.Protocol.Messages;
using Alsaren.IUS.Common.Transfer;
using System.Linq;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
	class ChangeUserGroupOwnersRequest : DictionaryMessage
	{
		public string Id { get; }
		public IReadOnlyList<string> AdminIds { get; }

		public ChangeUserGroupOwnersRequest(string adminId, IEnumerable<string> adminIds)
			: base(AdminTags.ChangeUserGroupOwnersRequest)
		{
			Id = adminId;
			this.AddMessage(AdminTags.ID, new StringElement(adminId));
			// The sequence is enumerated twice, once for this copy and once by the loop, so it
			// must yield the same items both times.
			AdminIds = new List<string>(adminIds);
			ListElement admins = new ListElement();
			foreach (string admin in adminIds)
				admins.AddMessage(AdminTags.AdminId, new StringElement(admin));
			this.AddMessage(AdminTags.AdminIds, admins);
		}

		public ChangeUserGroupOwnersRequest(Message message)
			: base(message)
		{
			Id = GetElement<StringElement>(AdminTags.ID).Value;
			AdminIds = new List<string>(GetElement<ListElement>(AdminTags.AdminIds).Value.Select(x => ((StringElement)x.Element).Value));
		}

		public static ChangeUserGroupOwnersRequest Convert(Message message)
		{
			if (message.Tag != AdminTags.ChangeUserGroupOwnersRequest) return null;

			return new ChangeUserGroupOwnersRequest(message);
		}
	}
}
