/*
 * Builds and decodes a request tagged RemoveUserGroupRequest that holds user group ids. Note that
 * the class name is plural but the tag is singular. The ids go into a list under UserGroupIds, and
 * Convert's private constructor reads that list back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class RemoveUserGroupsRequest : DictionaryMessage
    {
        public IReadOnlyList<string> Ids { get; }

        public RemoveUserGroupsRequest(string[] userGroupIds)
            : base(AdminTags.RemoveUserGroupRequest)
        {
            Ids = new List<string>(userGroupIds);
            var userGroupIdsMessage = new ListElement();
            foreach (string a in userGroupIds)
            {
                // Entries use the general ID tag, and only their elements are read back.
                userGroupIdsMessage.AddMessage(AdminTags.ID, new StringElement(a));
            }
            this.AddMessage(AdminTags.UserGroupIds, userGroupIdsMessage);
        }

        RemoveUserGroupsRequest(Message message)
            : base(message)
        {
            Ids = new List<string>(GetElement<ListElement>(AdminTags.UserGroupIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        public static RemoveUserGroupsRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.RemoveUserGroupRequest)
            {
                return null;
            }
            return new RemoveUserGroupsRequest(message);
        }
    }
}
