/*
 * Builds and decodes a RemoveAdmin request that carries admin ids. The public constructor copies
 * the array into Ids and writes each id into a list element stored under AdminIds. Convert passes
 * a tag-matching message to the private constructor, which reads that list back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class RemoveAdminRequest : DictionaryMessage
    {
        public IReadOnlyList<string> Ids { get; }

        public RemoveAdminRequest(string[] adminIds)
            : base(AdminTags.RemoveAdmin)
        {
            Ids = new List<string>(adminIds);
            var adminIdsMessage = new ListElement();
            foreach (string a in adminIds)
            {
                adminIdsMessage.AddMessage(AdminTags.AdminId, new StringElement(a));
            }
            this.AddMessage(AdminTags.AdminIds, adminIdsMessage);
        }

        RemoveAdminRequest(Message message)
            : base(message)
        {
            // Only each entry's element is read, not its AdminId tag, and a non-string element
            // makes the cast throw InvalidCastException.
            Ids = new List<string>(GetElement<ListElement>(AdminTags.AdminIds).Value.Select(x=>((StringElement)x.Element).Value).ToArray());
        }

        public static RemoveAdminRequest Convert(Message message)
        {
            if(message.Tag!=AdminTags.RemoveAdmin)
            {
                return null;
            }
            return new RemoveAdminRequest(message);
        }
    }
}
