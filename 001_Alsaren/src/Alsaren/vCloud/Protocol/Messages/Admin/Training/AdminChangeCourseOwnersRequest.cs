/*
 * Replaces the admin list of a course. The course id goes under AdminTags.ID, and the admin ids go
 * in a ListElement under AdminTags.AdminIds, with each entry a StringElement keyed AdminId.
 */
namespace Alsaren.vCloud.Protocol.Messages.Admin.Training
{
    using System.Collections.Generic;
    using System.Linq;
    using IUS.Common.Transfer;

    class AdminChangeCourseOwnersRequest : DictionaryMessage
    {
        public string Id { get; }
        public IReadOnlyList<string> AdminIds { get; }
        public AdminChangeCourseOwnersRequest(
            string adminId,
            IEnumerable<string> adminIds
            )
            : base(AdminTags.AdminChangeCourseOwnersRequest)
        {
            // The first parameter becomes Id and is written under the ID key.
            Id = adminId;
            AddMessage(AdminTags.ID, new StringElement(adminId));
            // adminIds is enumerated twice here: once to copy it into AdminIds and once to fill
            // the ListElement below.
            AdminIds = new List<string>(adminIds);
            var ids = new ListElement();
            foreach (var id in adminIds)
            {
                ids.AddMessage(AdminTags.AdminId, new StringElement(id));
            }
            AddMessage(AdminTags.AdminIds, ids);
        }

        public AdminChangeCourseOwnersRequest(Message message)
            : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            // Each list entry's Element is cast to StringElement, so an entry of any other element
            // type throws InvalidCastException; ids keep the order of the list.
            AdminIds = new List<string>(GetElement<ListElement>(AdminTags.AdminIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        public static AdminChangeCourseOwnersRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.AdminChangeCourseOwnersRequest) return null;
            return new AdminChangeCourseOwnersRequest(message);
        }
    }
}
