/*
 * Builds and decodes a request for all admins. It carries no elements, so the FindAllAdminsRequest
 * tag is its whole content, and Convert checks only that tag.
 */
using Alsaren.vCloud.Protocol.Messages;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
	class FindAllAdminsRequest : DictionaryMessage
	{
		public FindAllAdminsRequest() : base(AdminTags.FindAllAdminsRequest)
		{
		}

		private FindAllAdminsRequest(Message message) : base(message)
		{
		}

		public static FindAllAdminsRequest Convert(Message message)
		{
			if (message.Tag != AdminTags.FindAllAdminsRequest) return null;

			return new FindAllAdminsRequest(message);
		}
	}
}
