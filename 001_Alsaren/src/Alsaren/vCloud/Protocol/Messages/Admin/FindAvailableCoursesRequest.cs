/*
 * A paged request: pageIndex, pageSize and keyword go to FindPagedCollectionRequest together with
 * the FindAvailableCoursesRequest tag, and an admin id is added under AdminId. On the receiving
 * side the base constructor wraps the message first, and only then is the admin id read back.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindAvailableCoursesRequest : FindPagedCollectionRequest
    {
        #region Public Properties 

        public string AdminId { get; }

        #endregion

        #region Constructors

        public FindAvailableCoursesRequest(
            string adminId,
            int pageIndex,
            int pageSize,
            string keyword) 
            : base(AdminTags.FindAvailableCoursesRequest, pageIndex, pageSize,keyword)
        {
            AdminId = adminId;
            // Added after the base constructor has run, so it goes in next to whatever the base
            // stored for paging and keyword.
            AddMessage(AdminTags.AdminId, new StringElement(adminId));
        }

        #endregion

        #region Private Constructors

        private FindAvailableCoursesRequest(Message message) : base(message)
        {
            AdminId = GetElement<StringElement>(AdminTags.AdminId).Value;
        }

        #endregion

        #region Public Methods

        public static FindAvailableCoursesRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.FindAvailableCoursesRequest) return null;
            // Reached only for a matching tag; any other message gives null.
            return new FindAvailableCoursesRequest(message);
        }

        #endregion

    }
}
