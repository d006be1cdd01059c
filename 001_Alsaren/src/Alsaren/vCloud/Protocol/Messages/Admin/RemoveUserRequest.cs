/*
 * Builds and decodes a RemoveUser request holding user ids. They are written as UserId-tagged
 * string entries in a list under UserIds, and Convert's private constructor reads that list back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class RemoveUserRequest : DictionaryMessage
    {
        public IReadOnlyList<string> Ids { get; }

        public RemoveUserRequest(string[] userIds)
            : base(AdminTags.RemoveUser)
        {
            // A null userIds array makes the List constructor throw ArgumentNullException before
            // anything is added to the message.
            Ids = new List<string>(userIds);
            var userIdsMessage = new ListElement();
            foreach (string a in userIds)
            {
                userIdsMessage.AddMessage(AdminTags.UserId, new StringElement(a));
            }
            this.AddMessage(AdminTags.UserIds, userIdsMessage);
        }

        RemoveUserRequest(Message message)
            : base(message)
        {
            Ids = new List<string>(GetElement<ListElement>(AdminTags.UserIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        public static RemoveUserRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.RemoveUser)
            {
                return null;
            }
            return new RemoveUserRequest(message);
        }
    }
}
