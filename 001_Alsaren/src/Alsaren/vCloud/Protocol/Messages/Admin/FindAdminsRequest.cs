/*
 * Requests a page of admins. Page index, page size and keyword are handled by
 * FindPagedCollectionRequest, so this type only supplies the FindAdmins tag and Convert.
 */
using Alsaren.vCloud.Protocol.Messages;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
	class FindAdminsRequest : FindPagedCollectionRequest
	{
		public FindAdminsRequest(int pageIndex, int pageSize, string keyword) : base(AdminTags.FindAdmins, pageIndex, pageSize, keyword)
		{
		}

		public FindAdminsRequest(Message message) : base(message)
		{
		}

		public static FindAdminsRequest Convert(Message message)
		{
			if (message.Tag != AdminTags.FindAdmins) return null;

			return new FindAdminsRequest(message);
		}
	}
}
