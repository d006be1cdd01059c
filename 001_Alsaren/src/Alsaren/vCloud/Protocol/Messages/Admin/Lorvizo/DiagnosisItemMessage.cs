/*
 * Describes a diagnosis item with its ID, creation time, name, description and the name of the
 * admin who created it. The public constructor assigns each property and writes it under a tag.
 * The private constructor, used through Convert, reads the same five tags back, so a received
 * message is expected to contain all of them.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    internal class DiagnosisItemMessage : DictionaryMessage
    {

        public string Id { get; }

        public DateTime CreateTime { get; }

        public string Name { get; }

        public string Description { get; }

        public string CreateAdminName { get; }

        public DiagnosisItemMessage(string id, string name, DateTime createTime, string description, string createAdminName) : base(AdminTags.DiagnosisItem)
        {
            Id = id;
            CreateTime = createTime;
            AddMessage(AdminTags.ID, new StringElement(id));
            AddMessage(AdminTags.CreateTime, new DateTimeElement(createTime));

            Name = name;
            Description = description;
            AddMessage(AdminTags.Name, new StringElement(name));
            // The description is stored under AdminTags.ApplyDescription, and below it the creator
            // name is stored under AdminTags.AccountName. Readers must use these same tags, not
            // tags named after the properties.
            AddMessage(AdminTags.ApplyDescription, new StringElement(description));

            CreateAdminName = createAdminName;
            AddMessage(AdminTags.AccountName, new StringElement(createAdminName));
        }

        private DiagnosisItemMessage(Message message) : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            CreateTime = GetElement<DateTimeElement>(AdminTags.CreateTime).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
            CreateAdminName = GetElement<StringElement>(AdminTags.AccountName).Value;
        }

        public static DiagnosisItemMessage Convert(Message message)
        {
            // Null for any tag other than DiagnosisItem.
            return message.Tag != AdminTags.DiagnosisItem ? null : new DiagnosisItemMessage(message);
        }
    }

}
