/*
 * Builds and decodes a terminal-owners request: an id plus a list of admin ids. Each admin id is
 * written as its own AdminId string element inside one ListElement under the AdminIds tag. Convert
 * decodes only messages tagged ChangeTerminalOwnersRequest and returns null otherwise.
 */
using System.Collections.Generic;
using Alsaren.vCloud.Protocol.Messages;
using Alsaren.IUS.Common.Transfer;
using System.Linq;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
	class ChangeTerminalOwnersRequest : DictionaryMessage
	{
		public string Id { get; }
		public IReadOnlyList<string> AdminIds { get; }

		public ChangeTerminalOwnersRequest(string adminId, IEnumerable<string> adminIds)
			: base(AdminTags.ChangeTerminalOwnersRequest)
		{
			Id = adminId;
			this.AddMessage(AdminTags.ID, new StringElement(adminId));
			AdminIds = new List<string>(adminIds);
			ListElement admins = new ListElement();
			foreach (string admin in adminIds)
				admins.AddMessage(AdminTags.AdminId, new StringElement(admin));
			this.AddMessage(AdminTags.AdminIds, admins);
		}

		public ChangeTerminalOwnersRequest(Message message)
			: base(message)
		{
			Id = GetElement<StringElement>(AdminTags.ID).Value;
			// Rebuilds the id list in list order by casting every entry's element to
			// StringElement.
			AdminIds = new List<string>(GetElement<ListElement>(AdminTags.AdminIds).Value.Select(x => ((StringElement)x.Element).Value));
		}

		public static ChangeTerminalOwnersRequest Convert(Message message)
		{
			if (message.Tag != AdminTags.ChangeTerminalOwnersRequest) return null;

			return new ChangeTerminalOwnersRequest(message);
		}
	}
}
