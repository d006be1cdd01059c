/*
 * Asks to set the members of a user group. The group id is sent as a string and the user ids as a
 * ListElement of UserId-tagged entries under UserIds. Convert checks the tag and then uses the
 * public message constructor to read both back.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Admin;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class ChangeGroupUsersRequest : DictionaryMessage
    {
        public string UserGroupId { get; }
        public IReadOnlyList<string> UserIds { get; }

        public ChangeGroupUsersRequest(string userGroupId, IEnumerable<string> userIds)
            : base(AdminTags.ChangeGroupUsersRequest)
        {
            UserGroupId = userGroupId;
            AddMessage(AdminTags.UserGroupId, new StringElement(userGroupId));

            // userIds is enumerated twice, once for this copy and once by the loop. The sequence
            // must yield the same items each time for the property and the sent list to match.
            UserIds = new List<string>(userIds);
            ListElement userIdsElement = new ListElement();
            foreach (var userId in userIds)
            {
                userIdsElement.AddMessage(AdminTags.UserId, new StringElement(userId));
            }
            AddMessage(AdminTags.UserIds, userIdsElement);
        }

        public ChangeGroupUsersRequest(Message message)
            : base(message)
        {
            UserGroupId = GetElement<StringElement>(AdminTags.UserGroupId).Value;
            // A list that was written with no entries decodes to an empty UserIds.
            UserIds = new List<string>(GetElement<ListElement>(AdminTags.UserIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        public static new ChangeGroupUsersRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.ChangeGroupUsersRequest) return null;
            return new ChangeGroupUsersRequest(message);
        }
    }
}
