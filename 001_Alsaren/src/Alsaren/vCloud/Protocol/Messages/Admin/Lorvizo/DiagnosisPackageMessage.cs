/*
 * Carries one diagnosis package as a tagged dictionary message. The public constructor sets each
 * property and writes a matching element. The private constructor reads the same tags back from a
 * received Message, and Convert is the only way in to that read side, returning null unless the
 * message is tagged AdminTags.DiagnosisPackage. Both sides must keep using the same tag for each
 * field, or a value written by one will not be found by the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    internal class DiagnosisPackageMessage : DictionaryMessage
    {
        public string Id { get; }

        public DateTime CreateTime { get; }

        public string Name { get; }

        public string Description { get; }

        public string CreateAdminName { get; }

        public IReadOnlyList<string> ItemIds { get; }

        public DiagnosisPackageMessage(string id, string name, DateTime createTime, string description,
            string createAdminName, string[] itemIds)
            : base(AdminTags.DiagnosisPackage)
        {
            Id = id;
            CreateTime = createTime;
            AddMessage(AdminTags.ID, new StringElement(id));
            AddMessage(AdminTags.CreateTime, new DateTimeElement(createTime));

            Name = name;
            Description = description;
            AddMessage(AdminTags.Name, new StringElement(name));
            // The description goes under AdminTags.ApplyDescription and, below, the creator's name
            // under AdminTags.AccountName; the reading constructor looks them up under these same
            // tags.
            AddMessage(AdminTags.ApplyDescription, new StringElement(description));

            CreateAdminName = createAdminName;
            AddMessage(AdminTags.AccountName, new StringElement(createAdminName));

            // The List constructor copies the array, so later changes to the caller's array don't
            // reach ItemIds. A null array throws ArgumentNullException here, and an empty one
            // gives an empty list and an empty ListElement.
            ItemIds = new List<string>(itemIds);
            var listElement = new ListElement();
            foreach (var itemId in itemIds)
            {
                // Each id becomes its own StringElement under AdminTags.DiagnosisItemId, in array
                // order; for ["a", "b"] the list holds two entries, "a" then "b".
                listElement.AddMessage(AdminTags.DiagnosisItemId, new StringElement(itemId));
            }
            AddMessage(AdminTags.DiagnosisItemIds, listElement);
        }

        private DiagnosisPackageMessage(Message message)
            : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            CreateTime = GetElement<DateTimeElement>(AdminTags.CreateTime).Value;

            Name = GetElement<StringElement>(AdminTags.Name).Value;
            Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;

            CreateAdminName = GetElement<StringElement>(AdminTags.AccountName).Value;
            // Each list entry's Element is cast to StringElement, so an entry holding any other
            // element type makes this constructor throw InvalidCastException.
            ItemIds =
                new List<string>(
                          GetElement<ListElement>(AdminTags.DiagnosisItemIds)
                              .Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        public static DiagnosisPackageMessage Convert(Message message)
        {
            if (message.Tag != AdminTags.DiagnosisPackage)
                return null;

            return new DiagnosisPackageMessage(message);
        }
    }
}
