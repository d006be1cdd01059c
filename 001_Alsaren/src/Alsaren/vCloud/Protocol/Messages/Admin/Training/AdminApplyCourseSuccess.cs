/*
 * A reply tagged AdminApplyCourseSuccess that carries one course id as a string under
 * AdminTags.CourseId. It is written by the sending constructor and read back by the message
 * constructor.
 */
namespace Alsaren.vCloud.Protocol.Messages.Admin.Training
{
    using IUS.Common.Transfer;

    class AdminApplyCourseSuccess : DictionaryMessage
    {
        public string CourseId { get; }

        public AdminApplyCourseSuccess(string courseId)
            : base(AdminTags.AdminApplyCourseSuccess)
        {
            CourseId = courseId;
            AddMessage(AdminTags.CourseId, new StringElement(CourseId));
        }

        public AdminApplyCourseSuccess(Message message) : base(message)
        {
            CourseId = GetElement<StringElement>(AdminTags.CourseId).Value;
        }

        /// <summary>
        /// Returns null for other tags; the public message constructor does no tag check of its
        /// own.
        /// </summary>
        public static AdminApplyCourseSuccess Convert(Message message)
        {
            if (message.Tag != AdminTags.AdminApplyCourseSuccess) return null;
            return new AdminApplyCourseSuccess(message);
        }
    }
}
