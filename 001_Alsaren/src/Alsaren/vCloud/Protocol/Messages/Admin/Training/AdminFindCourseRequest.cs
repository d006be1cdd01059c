/*
 * Asks for one course by id, using the AdminFindCourse tag and a CourseId string. Convert checks
 * the tag and passes matching messages to the private reading constructor.
 */
namespace Alsaren.vCloud.Protocol.Messages.Admin.Training
{
    using IUS.Common.Transfer;

    class AdminFindCourseRequest : DictionaryMessage
    {
        public string CourseId { get; }

        public AdminFindCourseRequest(string courseId)
            : base(AdminTags.AdminFindCourse)
        {
            CourseId = courseId;
            AddMessage(AdminTags.CourseId, new StringElement(courseId));
        }

        private AdminFindCourseRequest(Message message)
            : base(message)
        {
            CourseId = GetElement<StringElement>(AdminTags.CourseId).Value;
        }

        public static AdminFindCourseRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.AdminFindCourse) return null;
            return new AdminFindCourseRequest(message);
        }
    }
}
