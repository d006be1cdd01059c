/*
 * Builds and decodes a result holding a list of application records. When building, one
 * ListElement is registered under Applications and AddApplication appends to that same object.
 * When decoding, the field is instead set to the list found in the message.
 */
using Alsaren.vCloud.Protocol.Messages;
using Alsaren.IUS.Common.Transfer;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
	class FindAdminFeaturesResult : DictionaryMessage
	{
		private readonly ListElement _applications = new ListElement();
		public IReadOnlyList<ApplicationInfoMessage> ApplicationMessages
		{
			get
			{
				// Converts every entry on each read, drops those for which Convert returns null,
				// and returns a new list each time.
				return new List<ApplicationInfoMessage>(_applications.Value.Select(ApplicationInfoMessage.Convert).Where(application => application != null).ToList());
			}
		}

		public FindAdminFeaturesResult() : base(AdminTags.FindAdminFeaturesResult)
		{
			this.AddMessage(AdminTags.Applications, _applications);
		}

		private FindAdminFeaturesResult(Message message) : base(message)
		{
			_applications = GetElement<ListElement>(AdminTags.Applications);
		}

		public void AddApplication(ApplicationInfoMessage application)
		{
			_applications.AddMessage(application);
		}

		public static FindAdminFeaturesResult Convert(Message message)
		{
			if (message.Tag != AdminTags.FindAdminFeaturesResult) return null;

			return new FindAdminFeaturesResult(message);
		}
	}
}
