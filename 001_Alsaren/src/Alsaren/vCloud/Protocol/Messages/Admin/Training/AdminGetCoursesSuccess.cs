/*
 * Reports a successful course query with a list of course messages and a total count. Both
 * constructors fill Courses by converting the entries of the Courses list element with
 * AdminCourseMessage.Convert. As a result, the property holds converted messages rather than the
 * objects passed to the public constructor.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Training
{
    using System.Collections.Generic;
    using System.Linq;
    internal class AdminGetCoursesSuccess : DictionaryMessage
    {
        public IReadOnlyList<AdminCourseMessage> Courses { get; }
        public int TotalCount { get; }

        public AdminGetCoursesSuccess(IEnumerable<AdminCourseMessage> courses, int totalCount)
            : base(AdminTags.AdminGetCoursesSuccess)
        {
            var coursesMessage = new ListElement();
            foreach (var courseMessage in courses)
            {
                coursesMessage.AddMessage(courseMessage);
            }

            Courses = coursesMessage.Value.Select(AdminCourseMessage.Convert).ToList().ToList();
            AddMessage(AdminTags.Courses, coursesMessage);
            // TotalCount is stored as given and is not compared with the number of courses in the
            // list.
            TotalCount = totalCount;
            AddMessage(AdminTags.TotalCount, new IntegerElement(totalCount));
        }

        public AdminGetCoursesSuccess(Message message)
            : base(message)
        {
            Courses = GetElement<ListElement>(AdminTags.Courses).Value.Select(AdminCourseMessage.Convert).ToList();
            TotalCount = GetElement<IntegerElement>(AdminTags.TotalCount).Value;
        }

        public static AdminGetCoursesSuccess Convert(Message message)
        {
            if (message.Tag == AdminTags.AdminGetCoursesSuccess)
            {
                // Only a message tagged AdminGetCoursesSuccess is parsed; any other tag yields
                // null.
                return new AdminGetCoursesSuccess(message);
            }

            return null;
        }
    }

}
