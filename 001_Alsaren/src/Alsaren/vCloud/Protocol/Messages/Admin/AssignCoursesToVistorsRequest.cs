/*
 * Asks to assign a set of courses to a set of users. Each id sequence is copied once, then written
 * as a ListElement whose entries carry UserId or CourseId tags, stored under UserIds and
 * CourseIds. Decoding casts every list entry back to StringElement, and Convert returns null for
 * other tags.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Admin;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class AssignCoursesToVistorsRequest : DictionaryMessage
    {
        public IReadOnlyList<string> UserIds;
        public IReadOnlyList<string> CourseIds;
        public AssignCoursesToVistorsRequest(
            IEnumerable<string> userIds,
            IEnumerable<string> courseIds)
            : base(AdminTags.AssignCoursesToVistorsRequest)
        {
            // ToList takes a single pass over the sequence, and the loop below walks that copy, so
            // a one-shot enumerable is read only once.
            UserIds = userIds.ToList();

            // For userIds ["a","b"] this list holds two entries in input order, each a
            // StringElement tagged UserId.
            ListElement userIdsElement = new ListElement();
            foreach (var userId in UserIds)
            {
                userIdsElement.AddMessage(AdminTags.UserId, new StringElement(userId));
            }
            AddMessage(AdminTags.UserIds, userIdsElement);

            CourseIds = courseIds.ToList();

            ListElement courseIdsElement = new ListElement();
            foreach (var courseId in CourseIds)
            {
                courseIdsElement.AddMessage(AdminTags.CourseId, new StringElement(courseId));
            }
            AddMessage(AdminTags.CourseIds, courseIdsElement);
        }

        private AssignCoursesToVistorsRequest(Message message)
            : base(message)
        {
            // Every entry must hold a StringElement, because the cast throws on any other element
            // type; the decoded order matches the order in the sent list.
            UserIds = new List<string>(GetElement<ListElement>(AdminTags.UserIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
            CourseIds = new List<string>(GetElement<ListElement>(AdminTags.CourseIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        public static new AssignCoursesToVistorsRequest Convert(Message message)
        {
            if (message.Tag == AdminTags.AssignCoursesToVistorsRequest)
            {
                return new AssignCoursesToVistorsRequest(message);
            }

            return null;
        }
    }
}
