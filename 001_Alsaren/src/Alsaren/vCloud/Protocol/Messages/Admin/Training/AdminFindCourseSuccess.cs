namespace Alsaren.vCloud.Protocol.Messages.Admin.Training
{
    using IUS.Common.Transfer;

    /// <summary>
    /// A reply to a single-course lookup. It embeds an AdminCourseMessage as a nested message and
    /// adds the teacher id as a string under AdminTags.TeacherId. The sending constructor adds the
    /// course through AddMessage(message). The receiving constructor fetches it with GetMessage by
    /// the AdminCourseMessage tag and decodes it with AdminCourseMessage.Convert.
    /// </summary>
    class AdminFindCourseSuccess : DictionaryMessage
    {
        public AdminCourseMessage Course { get; }

        public string TercherId { get; }
        public AdminFindCourseSuccess(AdminCourseMessage course, string teacherId)
            : base(AdminTags.AdminFindCourseResult)
        {
            Course = course;
            // The nested course is found later by AdminTags.AdminCourseMessage, the tag that
            // AdminCourseMessage's constructor gives it.
            AddMessage(course);
            TercherId = teacherId;
            AddMessage(AdminTags.TeacherId, new StringElement(teacherId));
        }

        public AdminFindCourseSuccess(Message message) : base(message)
        {
            Course = AdminCourseMessage.Convert(GetMessage(AdminTags.AdminCourseMessage));
            TercherId = GetElement<StringElement>(AdminTags.TeacherId).Value;
        }

        /// <summary>
        /// The same tag test as the other Convert methods, with the branches swapped.
        /// </summary>
        public static AdminFindCourseSuccess Convert(Message message)
        {
            if (message.Tag == AdminTags.AdminFindCourseResult) return new AdminFindCourseSuccess(message);
            return null;
        }
    }
}
