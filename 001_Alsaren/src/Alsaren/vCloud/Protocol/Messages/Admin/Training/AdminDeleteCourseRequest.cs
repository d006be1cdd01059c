/*
 * Asks to delete one or more courses by id. The ids are materialised once into Ids, then written
 * as a ListElement under AdminTags.CourseIds whose entries are StringElements keyed ID. The
 * receiver casts each entry back to a StringElement.
 */
namespace Alsaren.vCloud.Protocol.Messages.Admin.Training
{
    using System.Collections.Generic;
    using System.Linq;
    using IUS.Common.Transfer;

    class AdminDeleteCourseRequest : DictionaryMessage
    {
        public IReadOnlyList<string> Ids { get; }

        public AdminDeleteCourseRequest(IEnumerable<string> courseIds) : base(AdminTags.AdminDeleteCourseRequest)
        {
            // ToList enumerates courseIds only once, and the loop walks the stored list, so the
            // ids sent always match Ids.
            Ids = courseIds.ToList();
            var ids = new ListElement();
            foreach (var id in Ids)
                ids.AddMessage(AdminTags.ID, new StringElement(id));
            AddMessage(AdminTags.CourseIds, ids);
        }

        public AdminDeleteCourseRequest(Message message) : base(message)
        {
            // A non-string entry makes the cast throw InvalidCastException, and an empty list
            // gives an empty array.
            Ids = GetElement<ListElement>(AdminTags.CourseIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray();
        }

        public static AdminDeleteCourseRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.AdminDeleteCourseRequest) return null;
            return new AdminDeleteCourseRequest(message);
        }
    }
}
