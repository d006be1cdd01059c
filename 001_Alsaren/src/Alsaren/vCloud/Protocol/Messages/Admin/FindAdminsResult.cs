/*
 * Builds and decodes one page of admin records plus a total count. The building constructor
 * creates an empty AdminInfoes list and a TotalCount integer, and Add appends records to that
 * list. Decoding reads both elements back, and AdminInfoes converts every entry afresh on each
 * access.
 */
using Alsaren.vCloud.Protocol.Messages;
using Alsaren.IUS.Common.Transfer;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
	class FindAdminsResult : DictionaryMessage
	{
		private readonly ListElement _adminInfoes;
		public int TotalCount { get; }
		public IReadOnlyList<AdminInfoMessage> AdminInfoes
		{
			get { return new List<AdminInfoMessage>(_adminInfoes.Value.Select(AdminInfoMessage.Convert).ToList()); }
		}

		public FindAdminsResult(int totalCount) : base(AdminTags.FindAdminsResult)
		{
			_adminInfoes = new ListElement();
			this.AddMessage(AdminTags.AdminInfoes, _adminInfoes);
			// TotalCount does not depend on Add: built with 57 and given three records, it still
			// reports 57.
			TotalCount = totalCount;
			this.AddMessage(AdminTags.TotalCount, new IntegerElement(totalCount));
		}

		private FindAdminsResult(Message message) : base(message)
		{
			_adminInfoes = GetElement<ListElement>(AdminTags.AdminInfoes);
			TotalCount = GetElement<IntegerElement>(AdminTags.TotalCount).Value;
		}

		public void Add(AdminInfoMessage adminInfoMessage)
		{
			_adminInfoes.AddMessage(adminInfoMessage);
		}

		public static FindAdminsResult Convert(Message message)
		{
			if (message.Tag != AdminTags.FindAdminsResult) return null;

			return new FindAdminsResult(message);
		}
	}
}
