/*
 * Asks for the owners of one course, identified by CourseId. The public constructor writes the ID
 * under AdminTags.CourseId, and the private constructor reads it back from that tag. Convert
 * returns null for any other message tag instead of parsing it.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Training
{
    internal class FindCourseOwnersRequest : DictionaryMessage
    {
        public string CourseId { get; }

        public FindCourseOwnersRequest(string courseId)
            : base(AdminTags.FindCourseOwnersRequest)
        {
            CourseId = courseId;
            AddMessage(AdminTags.CourseId, new StringElement(courseId));
        }

        private FindCourseOwnersRequest(Message message)
            : base(message)
        {
            CourseId = GetElement<StringElement>(AdminTags.CourseId).Value;
        }

        public static FindCourseOwnersRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.FindCourseOwnersRequest)
            {
                return null;
            }

            return new FindCourseOwnersRequest(message);
        }
    }
}
