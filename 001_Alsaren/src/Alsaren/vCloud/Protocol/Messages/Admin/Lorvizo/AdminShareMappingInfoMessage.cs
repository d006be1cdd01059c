/*
 * Represents a mapping in which one admin shares with another. It carries an ID, a description, a
 * creation time, and the ID and name of both the sharing and the receiving admin. The public
 * constructor sets each property and adds it as a tagged element. Convert checks for the
 * AdminShareMapping tag and only then calls the private constructor, which reads every field back
 * from the same tags. Both constructors must agree on tags, and a received message is expected to
 * hold all seven of them.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    internal class AdminShareMappingInfoMessage : DictionaryMessage
    {

        public string Id { get; }

        public string Description { get; }

        public DateTime CreateTime { get; }

        public string ShareAdminId { get; }

        public string ShareAdminName { get; }

        public string ReceiveAdminId { get; }

        public string ReceiveAdminName { get; }

        public AdminShareMappingInfoMessage(string id,
            DateTime createTime,
            string shareAdminId,
            string shareAdminName,
            string receiveAdminId,
            string receiveAdminName,
            string desc)
            : base(AdminTags.AdminShareMapping)
        {
            Id = id;
            AddMessage(AdminTags.ID, new StringElement(id));

            Description = desc;
            // The desc parameter is stored under AdminTags.ApplyDescription, which is the tag the
            // reading constructor looks up for Description.
            AddMessage(AdminTags.ApplyDescription, new StringElement(desc));

            CreateTime = createTime;
            // The element is built from the CreateTime property assigned just above, which holds
            // the same value as createTime.
            AddMessage(AdminTags.CreateTime, new DateTimeElement(CreateTime));

            ShareAdminId = shareAdminId;
            AddMessage(AdminTags.ShareAdminId, new StringElement(shareAdminId));

            ShareAdminName = shareAdminName;
            AddMessage(AdminTags.ShareAdminName, new StringElement(shareAdminName));

            ReceiveAdminId = receiveAdminId;
            AddMessage(AdminTags.ReceiveAdminId, new StringElement(receiveAdminId));

            ReceiveAdminName = receiveAdminName;
            AddMessage(AdminTags.ReceiveAdminName, new StringElement(receiveAdminName));
        }

        private AdminShareMappingInfoMessage(Message message) : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
            CreateTime = GetElement<DateTimeElement>(AdminTags.CreateTime).Value;
            ShareAdminId = GetElement<StringElement>(AdminTags.ShareAdminId).Value;
            ShareAdminName = GetElement<StringElement>(AdminTags.ShareAdminName).Value;
            ReceiveAdminId = GetElement<StringElement>(AdminTags.ReceiveAdminId).Value;
            ReceiveAdminName = GetElement<StringElement>(AdminTags.ReceiveAdminName).Value;
        }

        public static AdminShareMappingInfoMessage Convert(Message message)
        {
            if (message.Tag == AdminTags.AdminShareMapping)
            {
                return new AdminShareMappingInfoMessage(message);
            }

            // Any other tag yields null instead of an exception.
            return null;
        }
    }

}
