/*
 * A paged course search for one admin. Page index, page size and keyword are passed to
 * FindPagedCollectionRequest, and this class adds only the admin id as a string under
 * AdminTags.AdminId.
 */
namespace Alsaren.vCloud.Protocol.Messages.Admin.Training
{
    using IUS.Common.Transfer;

    class AdminFindCoursesRequest : FindPagedCollectionRequest
    {
        public string AdminId { get; }
        public AdminFindCoursesRequest(string adminId, int pageIndex, int pageSize, string keyword)
            : base(AdminTags.AdminFindCoursesRequest, pageIndex, pageSize, keyword)
        {
            AdminId = adminId;

            AddMessage(AdminTags.AdminId, new StringElement(adminId));
        }
        /// <summary>
        /// Paging values are left to the base constructor; only the admin id is read here.
        /// </summary>
        public AdminFindCoursesRequest(Message message) : base(message)
        {
            AdminId = GetElement<StringElement>(AdminTags.AdminId).Value;
        }

        public static AdminFindCoursesRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.AdminFindCoursesRequest) return null;
            return new AdminFindCoursesRequest(message);
        }
    }
}
