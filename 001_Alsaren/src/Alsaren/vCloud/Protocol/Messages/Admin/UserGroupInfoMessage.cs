/*
 * Describes a user group's id, name, description, creation time and member user names as a message
 * tagged UserGroupInfo. The public value constructor writes each field as it is assigned, with the
 * names packed into a list element. Convert checks the tag before the message constructor reads
 * the same tags back, and it restores the names in the order the list yields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class UserGroupInfoMessage : DictionaryMessage
    {
        public string Id { get; }
        public string Name { get; }
        public string Description { get; }
        public DateTime CreateTime { get; }

        public IReadOnlyList<string> UserNames { get; }

        public UserGroupInfoMessage(string id,string name,string description, DateTime createTime,string[] userNames)
            :base(AdminTags.UserGroupInfo)
        {
            Id = id;
            AddMessage(AdminTags.ID, new StringElement(id));
            Name = name;
            AddMessage(AdminTags.Name, new StringElement(name));
            Description = description;
            // The description goes under ApplyDescription, the same tag ProvinceMessage uses for
            // its description.
            AddMessage(AdminTags.ApplyDescription, new StringElement(description));
            CreateTime = createTime;
            AddMessage(AdminTags.CreateTime, new DateTimeElement(createTime));
            UserNames = new List<string>(userNames);
            ListElement userNamesMessage = new ListElement();
            foreach (var a in userNames)
            {
                // Each user name is written under the UserId tag inside the UserNames list, and
                // decoding reads only the elements, not these entry tags.
                userNamesMessage.AddMessage(AdminTags.UserId, new StringElement(a));
            }
            AddMessage(AdminTags.UserNames, userNamesMessage);
        }

        /// <summary>
        /// Unlike the other message types here, this constructor is public and does no tag check.
        /// Only going through Convert ensures the tag is UserGroupInfo.
        /// </summary>
        public UserGroupInfoMessage(Message message)
            :base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            CreateTime = GetElement<DateTimeElement>(AdminTags.CreateTime).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
            UserNames = new List<string>(GetElement<ListElement>(AdminTags.UserNames).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        public static UserGroupInfoMessage Convert(Message message)
        {
            if (message.Tag != AdminTags.UserGroupInfo)
            {
                return null;
            }
            return new UserGroupInfoMessage(message);
        }
    }
}
